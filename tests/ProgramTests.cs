/*
 * Tests a command-line find-and-replace program by calling its entry point with argument lists,
 * then checking both the console output and the rewritten file. xUnit builds a new instance per
 * test, so each test gets its own temporary folder, which Dispose deletes. WriteFile puts the
 * input file there, and Run captures what Main prints.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace FindAndReplace.Tests
{
    // Each test runs the program through its own entry point, Main, on a file in a fresh folder.
    public class ProgramTests : IDisposable
    {
        private static readonly string NewLine = Environment.NewLine;
        /// <summary>
        /// Created when the instance is built, so the folder already exists before a test body
        /// runs.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("findandreplace").FullName;

        public void Dispose()
        {
            // The recursive flag also removes notes.txt and anything else the program left in the
            // folder.
            Directory.Delete(folder, true);
        }

        private string WriteFile(string content)
        {
            // The name is fixed, so a second call in the same test would overwrite the first file.
            string path = Path.Combine(folder, "notes.txt");
            File.WriteAllText(path, content);
            return path;
        }

        // Runs Main and returns what it wrote to the console.
        private static string Run(params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The array is wrapped in object[] so Invoke passes it as Main's single string[]
                // parameter rather than spreading it.
                Assembly.Load("FindAndReplace").EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restoring in finally keeps later tests from writing into this StringWriter if
                // Main throws.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void CopierDoublesEachLine()
        {
            // The input uses bare \n, but the expected output uses Environment.NewLine, so copying
            // rewrites line endings.
            string path = WriteFile("a\nb\n");

            Assert.Equal("", Run("#COPIER#", path));
            Assert.Equal("a###a" + NewLine + "b###b" + NewLine, File.ReadAllText(path));
        }

        [Theory]
        [InlineData("#DEBUT#", ">a", ">b")]
        [InlineData("#FIN#", "a>", "b>")]
        public void DebutAndFinPutTextAroundEachLine(string mode, string first, string second)
        {
            // Mixed endings and no final newline still give NewLine after every line.
            string path = WriteFile("a\r\nb");

            Assert.Equal("", Run(mode, ">", path));
            Assert.Equal(first + NewLine + second + NewLine, File.ReadAllText(path));
        }

        [Theory]
        [InlineData("a###a", "#copier#")]
        [InlineData(">a", "#Debut#", ">")]
        public void ModeNamesMatchInAnyCase(string expected, params string[] modeArgs)
        {
            string path = WriteFile("a\n");

            Run([.. modeArgs, path]);
            Assert.Equal(expected + NewLine, File.ReadAllText(path));
        }

        [Fact]
        public void PatternIsReplacedAcrossLinesIgnoringCaseAndKeepingLineEndings()
        {
            string path = WriteFile("one Hello\r\nWorld\ntwo hello\r\nend\n");

            // \s+ consumes the \r\n, so "Hello\r\nWorld" becomes "Hello!". The original case
            // survives through $1, while every other line ending stays untouched.
            Assert.Equal("", Run(@"(hello)\s+world", "$1!", path));
            Assert.Equal("one Hello!\ntwo hello\r\nend\n", File.ReadAllText(path));
        }

        [Fact]
        public void WrongNumberOfArgumentsIsReported()
        {
            // #DEBUT# also needs the text to add, so two arguments are one too few.
            Assert.Equal("Nombre d'arguments incorrect" + NewLine, Run("#DEBUT#", "notes.txt"));
        }

        [Theory]
        [InlineData("#COPIER#")]
        [InlineData("#FIN#", ">")]
        public void MissingFileIsReportedAndNotMade(params string[] modeArgs)
        {
            string path = Path.Combine(folder, "missing.txt");

            Assert.Equal("Fichier introuvable" + NewLine, Run([.. modeArgs, path]));
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void InvalidPatternIsReportedAndLeavesTheFile()
        {
            string path = WriteFile("a(b\n");

            // "a(" has an unclosed group, so the pattern fails and the file keeps its content.
            Assert.StartsWith("Le processus a échoué: ", Run("a(", "x", path));
            Assert.Equal("a(b\n", File.ReadAllText(path));
        }
    }
}
