/*
 * These tests run the encryption program in the same process with "/a" or "/r" and compare what it
 * prints. Run swaps Console.Out for a StringWriter around ExecuteAssembly, so every test sees only
 * its own output.
 */
using System;
using System.IO;
using Xunit;

namespace TransAes256Bit.Tests
{
    // Runs the program's own Main, as its users do, and reads what it prints.
    // One class: the tests share the console, so they must not run in parallel.
    public class TransAes256BitTests
    {
        private const string Usage = "usage TransAes256Bit.exe { /a | /r } PasswordWords";

        private static string Run(params string[] args)
        {
            // The executable must be copied next to the test assembly.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TransAes256Bit.exe");
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                AppDomain.CurrentDomain.ExecuteAssembly(exe, args);
            }
            finally
            {
                // Restoring in finally keeps later tests from writing into a stale StringWriter
                // when the program throws.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        [Fact]
        public void EncryptThenDecryptGivesTheWordsBack()
        {
            // TrimEnd drops the printed newline so the token can be passed back as an argument.
            string token = Run("/a", "パスワード20261231").TrimEnd();

            Assert.Equal("パスワード20261231" + Environment.NewLine, Run("/r", token));
            // Two encryptions of the same words must give different tokens.
            Assert.NotEqual(token, Run("/a", "パスワード20261231").TrimEnd());
        }

        [Fact]
        public void EncryptChecksThatTheWordsEndInADate()
        {
            foreach (string words in new[] { "password1", "pass20261399" })
            {
                string output = Run("/a", words);

                Assert.StartsWith("Message: 末尾8文字は日付を設定してください。" + Environment.NewLine, output);
                Assert.Contains("StackTrace: ", output);
            }
            // Words shorter than eight characters, like "abc", still round-trip.
            foreach (string words in new[] { "abc", "pass20270101" })
            {
                Assert.Equal(words + Environment.NewLine, Run("/r", Run("/a", words).TrimEnd()));
            }
        }

        [Fact]
        public void WrongArgumentsPrintTheUsageLine()
        {
            Assert.Equal(Usage + Environment.NewLine, Run());
            Assert.Equal(Usage + Environment.NewLine, Run("/x", "words"));
        }

        [Fact]
        public void MalformedTokenPrintsTheError()
        {
            string output = Run("/r", "abc");

            Assert.StartsWith("Message: ", output);
            Assert.Contains("StackTrace: ", output);
        }

        [Fact]
        public void EmptyWordsPrintAnEmptyLine()
        {
            // Empty words print only a newline, not an error.
            Assert.Equal(Environment.NewLine, Run("/a", ""));
        }
    }
}
