using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace web_catalog.Tests
{
    /// <summary>
    /// Runs the real Password creator once, as a user does (Enter closes it), and keeps what it
    /// printed and what it wrote to its destination file.
    /// </summary>
    public static class PasswordCreator
    {
        public static readonly Match Printed;
        public static readonly string Written;

        static PasswordCreator()
        {
            TextWriter stdout = Console.Out;
            TextReader stdin = Console.In;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            Console.SetIn(new StringReader(Environment.NewLine));
            try
            {
                Assembly.Load("ConsoleApp4").EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetIn(stdin);
            }
            // On Linux the Windows path in "destination" is a plain file name in this folder.
            Written = File.ReadAllText(@"D:\Исходники программ\web-catalog\Password creator\pas.txt");
            Printed = Regex.Match(output.ToString(), @"^(.+) - ([A-Za-z0-9+/]{22}==:[A-Za-z0-9+/]{22}==)\r?$", RegexOptions.Multiline);
        }

        public static string Pass => Printed.Groups[1].Value;

        public static string Hash => Printed.Groups[2].Value;
    }
}
