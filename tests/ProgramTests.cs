/*
 * Drives the program's command loop with typed input and checks the tree, the cursors, the prompt
 * row and the log it leaves. Run joins the lines and appends `escape`. Type swaps Console input
 * and output around a start delegate, captures what was written into Output, and restores both
 * streams afterwards. Start builds a program the same way for every test. Tree and Name turn the
 * resulting nodes into strings for the assertions.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

// Console is one per process, and every test here redirects it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Holds the console text written during the most recent Type call, so it describes only
        /// that run.
        /// </summary>
        internal string Output;

        /// <summary>
        /// Types the lines, then `escape`, at the prompt of the command loop as Main starts it.
        /// </summary>
        internal Program Run(params string[] lines)
        {
            // For example, Run("unlock a", "lock b") types "unlock a\nlock b\nescape\n", and the
            // trailing `escape` lets the loop return.
            return Type(string.Join("\n", lines) + "\nescape\n", Start);
        }

        internal static Program Start()
        {
            // Clears the static argument array, so the program starts with no arguments whichever
            // test ran before.
            Program.ArgumentArray = new string[0];
            // The prompt starts on row 24; the move and malformed-input tests measure their
            // results from this value.
            return Program.MakeProgramDefault(Expression.MakeExpressionDefault(true, null, null), 24);
        }

        /// <summary>
        /// Gives the typed text as input to the command loop that start begins.
        /// </summary>
        internal Program Type(string typed, Func<Program> start)
        {
            // The original streams are saved so the finally block can put them back.
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            StringWriter writer = new StringWriter();
            try
            {
                Console.SetIn(new StringReader(typed));
                Console.SetOut(writer);
                return start();
            }
            finally
            {
                // Output is captured in finally, so the text is kept even when start throws, and
                // it is read before the real console is restored.
                Output = writer.ToString();
                Console.SetIn(input);
                Console.SetOut(output);
            }
        }

        internal static string Tree(Program program)
        {
            // Renders one line per node, with one '>' for each level of depth, for example ">
            // root\n>> a\n".
            return Expression.TraverseExpressionDefault(program.ObjectItem as Expression);
        }

        internal static string Name(object objectItem)
        {
            // Reads the name stored on the node that the cursor points at.
            return (objectItem as Expression).ObjectItem.ToString();
        }

        [Fact]
        public void StartDrawsTheTreeAndPromptAndRedrawsAfterEachLine()
        {
            Type("unlock a\nescape\n", () =>
            {
                // Runs the real entry point; the delegate returns null because this test checks
                // only Output.
                Program.Main();
                return null;
            });
            // Splitting on the header and subtracting one counts how often it appears: once at
            // start and once after `unlock a`, with no draw after `escape`.
            Assert.Equal(2, Output.Split("o: This is object writer .").Length - 1);
            Assert.Contains("\tExpression :: {", Output);
            Assert.Contains("\t> root\n", Output);
            Assert.Contains("\t>> a\n", Output);
            Assert.Contains("\tPrompt: ", Output);
        }

        [Fact]
        public void UnlockAddsAChildAndEntersIt()
        {
            // The mixed case shows that command words are matched regardless of case.
            Program program = Run("Unlock a", "UNLOCK b");
            Assert.Equal("> root\n>> a\n>>> b\n", Tree(program));
            // The pointer is on the newest node, and the linger cursor is on its parent.
            Assert.Equal("b", Name(program.ObjectItemPointer));
            Assert.Equal("a", Name(program.ObjectItemLinger));
        }

        [Fact]
        public void LockAddsBesideThePointer()
        {
            Program program = Run("unlock a", "lock b", "lock c");
            Assert.Equal("> root\n>> a\n>> b\n>> c\n", Tree(program));
            // Each `lock` adds a sibling of the pointer and then moves the pointer to it.
            Assert.Equal("c", Name(program.ObjectItemPointer));
        }

        [Fact]
        public void BranchAddsARootGroupAndEntersTheName()
        {
            Program program = Run("unlock docs", "branch notes", "unlock first");
            // `branch notes` under `docs` adds a `root` group holding `notes`; `first` then goes
            // inside `notes`.
            Assert.Equal("> root\n>> docs\n>>> root\n>>>> notes\n>>>>> first\n", Tree(program));
            Assert.Equal("first", Name(program.ObjectItemPointer));
            Assert.Equal("notes", Name(program.ObjectItemLinger));

            // A `root` group or name already there is entered, not added beside.
            program = Run("branch notes", "unlock first", "release", "branch more", "release", "branch notes", "unlock second");
            // The second `branch notes` re-enters the existing `notes`, so `second` joins `first`
            // under it.
            Assert.Equal("> root\n>> root\n>>> notes\n>>>> first\n>>>> second\n>>> more\n", Tree(program));
        }

        [Fact]
        public void MoveShiftsThePromptRow()
        {
            Program program = Run("move 3", "move -1");
            // 24 + 3 - 1 = 26.
            Assert.Equal(26, program.Top);

            // Above the first row the prompt stops at row 0.
            program = Run("move -30");
            // 24 - 30 would give -6, which is clamped to 0.
            Assert.Equal(0, program.Top);
        }

        [Fact]
        public void ReleaseReturnsBothCursorsToTheRootAndKeepsTheTree()
        {
            // After `release`, the `lock c` lands beside `a` under the root, which shows the
            // pointer was back at the root.
            Program program = Run("unlock a", "unlock b", "release", "lock c");
            // Release returns the linger cursor to the root node itself.
            Assert.Same(program.ObjectItem, program.ObjectItemLinger);
            Assert.Equal("> root\n>> a\n>>> b\n>> c\n", Tree(program));
        }

        [Fact]
        public void ResetStartsOverWithAnEmptyRoot()
        {
            Program program = Run("unlock a", "reset", "unlock b");
            Assert.Equal("> root\n>> b\n", Tree(program));
        }

        [Fact]
        public void FlushWritesTheWholeTreeToTheDesktop()
        {
            // A temporary home with a Desktop folder; HOME points there so `flush` writes inside
            // it.
            string home = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string previous = Environment.GetEnvironmentVariable("HOME");
            Directory.CreateDirectory(Path.Combine(home, "Desktop"));
            Environment.SetEnvironmentVariable("HOME", home);
            try
            {
                Run("unlock docs", "branch notes", "unlock first", "lock second", "release", "unlock src",
                    "release", "branch todo", "unlock milk", "release", "branch list", "unlock eggs", "flush");
                // The output folder is named after the entry assembly.
                string path = Path.Combine(home, "Desktop", Assembly.GetEntryAssembly().GetName().Name);
                // `notes` sits in a `root` group under `docs`, so it becomes a text file that
                // lists its children one per line.
                Assert.Equal("first\nsecond\n", File.ReadAllText(Path.Combine(path, "docs", "notes.txt")));
                Assert.True(Directory.Exists(Path.Combine(path, "src")));
                // Every name in a `root` group is a file.
                Assert.Equal("milk\n", File.ReadAllText(Path.Combine(path, "todo.txt")));
                Assert.Equal("eggs\n", File.ReadAllText(Path.Combine(path, "list.txt")));

                // An existing .txt is left as it is.
                Run("unlock docs", "branch notes", "unlock third", "flush");
                Assert.Equal("first\nsecond\n", File.ReadAllText(Path.Combine(path, "docs", "notes.txt")));
            }
            finally
            {
                // Restores HOME and removes the temporary tree even when an assertion fails.
                Environment.SetEnvironmentVariable("HOME", previous);
                Directory.Delete(home, true);
            }
        }

        [Fact]
        public void LogKeepsTheSixNewestCommandsNewestFirst()
        {
            Program program = Run("unlock a", "unlock b", "unlock c", "unlock d", "unlock e", "unlock f",
                "release", "unlock g", "unlock h", "unlock i", "reset", "unlock j");
            // Twelve commands are run, but only the last six are kept, newest first, spelled
            // exactly as the program writes them.
            Assert.Equal(string.Join("\n", new string[]
            {
                "Ivoked `unlock` with `j` .",
                "Ivoked `reset` .",
                "Ivoked `unlock` with `i` .",
                "Ivoked `unlock` with `h` .",
                "Ivoked `unlock` with `g` .",
                "Ivoked `release` .",
            }), program.Builder.ToString());
            // The newest entry also appears in the console output, indented by a tab.
            Assert.Contains("\n\tIvoked `unlock` with `j` .\n", Output);
        }

        [Fact]
        public void EscapeEndsTheProgram()
        {
            // The lines after `escape` are never read.
            Program program = Run("unlock a", "escape", "unlock b");
            Assert.Equal("> root\n>> a\n", Tree(program));

            // The end of input ends it too.
            program = Type("unlock b\n", Start);
            Assert.Equal("> root\n>> b\n", Tree(program));
        }

        [Theory]
        [InlineData("unlock")]
        [InlineData("lock")]
        public void LockAndUnlockIgnoreANameTheNodeHolds(string command)
        {
            Program program = Run("unlock a", "release", command + " a");
            Assert.Equal("> root\n>> a\n", Tree(program));
            // The pointer stays on the root instead of moving to the existing `a`.
            Assert.Same(program.ObjectItem, program.ObjectItemPointer);
        }

        [Fact]
        public void UnknownOrMalformedLinesChangeNothingAndAreNotLogged()
        {
            // Covers a missing name, an extra word, an unknown command and a non-numeric move,
            // along with "Escape".
            Program program = Run("unlock", "unlock a b", "jump a", "move x", "Escape");
            Assert.Equal("> root\n", Tree(program));
            Assert.Equal(24, program.Top);
            // Rejected lines add nothing to the log.
            Assert.Equal(string.Empty, program.Builder.ToString());
        }
    }
}
