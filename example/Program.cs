// The start: a console program that does the engine's part, one command a line on stdin (see README.md).
using System;

public static class Program
{
    public static void Main()
    {
        var host = new Host();
        Console.WriteLine("StartScene. Commands: type, click, down, drag, up, hover, move, wait, show, room, remote, chat");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Console.Write(host.Execute(line)); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }
}
