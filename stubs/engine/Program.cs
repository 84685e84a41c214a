// Stand-in for engine.exe, the separate chess engine program that FenleTro's Board plays
// against. It is not that engine: it hands each move on to Debian's fairymax over the xboard
// protocol and writes fairymax's answer back in the form Board reads.
using System;
using System.Diagnostics;

namespace Engine
{
    static class Program
    {
        // Written at the start and after each answered move; Board discards up to 10 characters
        // before it sends a move. Exactly 10, so that read takes all of it: under Mono,
        // StreamReader.Read waits for more output when its buffer holds fewer than asked for.
        private const string Prompt = "Your move:";

        static void Main()
        {
            ProcessStartInfo info = new ProcessStartInfo("/usr/games/fairymax");
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            Process fairymax = Process.Start(info);
            // fairymax plays black; it ends when its input closes.
            fairymax.StandardInput.WriteLine("xboard\nnew\nsd 3");
            Write(Prompt);

            int ping = 0;
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // "e2e4." arrives; fairymax takes "e2e4". The ping's pong marks the end of its
                // answer, so a result line after a move is not left for the next move.
                ping++;
                fairymax.StandardInput.WriteLine(line.Trim().TrimEnd('.'));
                fairymax.StandardInput.WriteLine("ping " + ping);
                fairymax.StandardInput.Flush();

                string answer = "";
                string reply;
                while ((reply = fairymax.StandardOutput.ReadLine()) != null && reply != "pong " + ping)
                {
                    if (answer == "" && reply.Trim() != "" && !reply.StartsWith("#") && !reply.StartsWith("tellics"))
                        answer = reply;
                }

                if (answer.StartsWith("Illegal move"))
                {
                    Write("Illegal Move");
                }
                else
                {
                    // Board takes the first four of exactly 12 characters as the move; anything
                    // else, such as "1-0 {White mates}", sends it down its "Error!" path.
                    if (answer.StartsWith("move "))
                        answer = answer.Substring(5);
                    Write(answer.PadRight(12).Substring(0, 12) + Prompt);
                }
            }
        }

        private static void Write(string text)
        {
            Console.Out.Write(text);
            Console.Out.Flush();
        }
    }
}
