/*
 * Runs a console editor that grows a tree of Expression nodes from typed commands and can write it
 * out as folders and text files. Main builds an empty root and hands it to MakeProgramDefault,
 * whose loop redraws the tree, shows the prompt and recent log at row Top, reads a line,
 * dispatches it and trims the log. Three references share the tree: ObjectItem is its root,
 * ObjectItemPointer is the current node and ObjectItemLinger is where the pointer was before its
 * last move. Unlock and Lock add named children, Enter moves down, Release returns to the root,
 * Reset starts a new tree and Flush mirrors the tree on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;

namespace Core
{
    internal class Program
    {
        internal List<string> ArgumentList;
        internal object ObjectItem;
        /// <summary>
        /// Lock adds its new child under this node rather than under the pointer.
        /// </summary>
        internal object ObjectItemLinger;
        /// <summary>
        /// Unlock and Enter search and extend this node's children.
        /// </summary>
        internal object ObjectItemPointer;
        /// <summary>
        /// Command log shown under the prompt; each entry is inserted at the front and ends in
        /// '\n'.
        /// </summary>
        internal StringBuilder Builder;
        /// <summary>
        /// Console row where the prompt label is drawn; Main starts it at 24.
        /// </summary>
        internal int Top;
        /// <summary>
        /// Main sets this before any Program is built, because the constructor copies it into
        /// ArgumentList.
        /// </summary>
        internal static string[] ArgumentArray;

        /// <summary>
        /// Works like IndentExpressionDefault but on the log: the empty piece after a trailing '\n'
        /// also gets value tabs.
        /// </summary>
        internal string GetBuilderWithIndent(int value)
        {
            string result = null;
            string[] array = Builder.ToString().Split('\n');
            ArrayList list = new ArrayList();
            for (int cursor = 0; cursor < array.Length; cursor += 1)
            {
                string item = array[cursor];
                list.Add(new string('\t', value) + item);
            }
            string memory = string.Join('\n'.ToString(), list.ToArray());
            result = memory;
            return result;
        }

        /// <summary>
        /// All three tree references start at the same node, so the first Unlock adds under the
        /// root.
        /// </summary>
        internal Program(object objectItem, StringBuilder builder, int top)
        {
            ArgumentList = new List<string>(ArgumentArray);
            ObjectItem = objectItem;
            ObjectItemLinger = objectItem;
            ObjectItemPointer = objectItem;
            Builder = builder;
            Top = top;
        }

        ~Program()
        {
        }

        /// <summary>
        /// All work happens inside MakeProgramDefault's loop, which returns only on escape or end
        /// of input.
        /// </summary>
        internal static void Main(params string[] arguments)
        {
            ArgumentArray = arguments;
            Expression expression = Expression.MakeExpressionDefault(true, null, null);
            Program program = MakeProgramDefault(expression, 24);
        }

        /// <summary>
        /// First enters (or creates) a child named "root" under the pointer, then the named child
        /// under that. FlushTraverseRecurse turns each child of such a "root" child into a text
        /// file.
        /// </summary>
        internal void Branch(string value)
        {
            Unlock("root");
            Enter("root");
            Unlock(value);
            Enter(value);
        }

        /// <summary>
        /// Moves the pointer into the child of that name that Unlock found already there and left.
        /// </summary>
        internal void Enter(string name)
        {
            Expression expression = ObjectItemPointer as Expression;
            // Every child with a matching name moves the pointer, so with duplicate names the last
            // match wins; with no match nothing moves.
            foreach (object item_1 in expression.ArrayList)
            {
                Expression _expression_1 = item_1 as Expression;
                if (_expression_1.ObjectItem.ToString() == name)
                {
                    ObjectItemLinger = ObjectItemPointer;
                    ObjectItemPointer = _expression_1;
                }
                else false.ToString();
            }
        }

        /// <summary>
        /// Output goes to a folder named after the entry assembly on the desktop, created if
        /// absent; the walk starts at the root's children, so the root node itself gets no folder.
        /// </summary>
        internal void Flush()
        {
            string directory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            string name = Assembly.GetEntryAssembly().GetName().Name;
            string path = Path.Combine(directory, name);
            if(Directory.Exists(path) == false)
            {
                DirectoryInfo memory = Directory.CreateDirectory(path);
            }
            else false.ToString();
            Expression expression = ObjectItem as Expression;
            FlushTraverseRecurse(path, expression, expression.ObjectItem, expression.ArrayList);
        }

        /// <summary>
        /// Any child not named "root" becomes a subfolder walked in turn, so a tree root, a, root,
        /// notes, x yields the file a/notes.txt holding "x\n".
        /// </summary>
        internal void FlushTraverseRecurse(string directory, Expression expression, object objectItem, ArrayList arrayList)
        {
            foreach (object item_1 in arrayList)
            {
                Expression _expression = item_1 as Expression;
                // A "root" child marks a leaf group: each of its children names a .txt file whose
                // lines are that child's children.
                if(_expression.ObjectItem.ToString() == "root")
                {
                    foreach (object item_0 in _expression.ArrayList)
                    {
                        Expression _expression_0 = item_0 as Expression;
                        string path = Path.Combine(directory, _expression_0.ObjectItem.ToString());
                        // ChangeExtension replaces anything after the last dot, so a node named
                        // "v1.2" is written as "v1.txt".
                        string memory = Path.ChangeExtension(path, "txt");
                        string builder = string.Empty;
                        foreach (object item_2 in _expression_0.ArrayList)
                        {
                            Expression __expression = item_2 as Expression;
                            builder += __expression.ObjectItem.ToString() + "\n";
                        }
                        // An existing file is never overwritten, so later changes to that node's
                        // lines reach disk only once the file is gone.
                        if (File.Exists(memory) == false)
                        {
                            using (FileStream file = File.Create(memory))
                            {
                                byte[] all = System.Text.Encoding.Default.GetBytes(builder);
                                file.Write(all, 0, all.Length);
                                file.Flush();
                                file.Close();
                                file.Dispose();
                            }
                        }
                        else false.ToString();
                    }
                }
                else
                {
                    string path = Path.Combine(directory, _expression.ObjectItem.ToString());
                    if(Directory.Exists(path) == false)
                    {
                        DirectoryInfo memory = Directory.CreateDirectory(path);
                    }
                    else false.ToString();
                    FlushTraverseRecurse(path, _expression, _expression.ObjectItem, _expression.ArrayList);
                }
            }
        }

        /// <summary>
        /// Adds a child named name under ObjectItemLinger and moves the pointer to it while Linger
        /// stays put, so unlock a then lock b makes b a sibling of a, and lock c after that adds a
        /// third sibling. If the name already exists there, nothing changes.
        /// </summary>
        internal void Lock(string name)
        {
            Expression expression = ObjectItemLinger as Expression;

            bool exists = false;
            foreach (object item_1 in expression.ArrayList)
            {
                Expression _expression_1 = item_1 as Expression;
                if (_expression_1.ObjectItem.ToString() == name)
                {
                    exists = true;
                }
                else false.ToString();
            }

            Expression _memory = Expression.Runtime_MakeExpressionDefault(name, null);
            if(exists == false)
            {
                ObjectItemPointer = _memory;
            }
            else false.ToString();
            if(exists == false)
            {
                expression.ArrayList.Add(_memory);
            }
            else false.ToString();
        }

        /// <summary>
        /// A move above the console's first row stops at row 0, where the cursor can still be set.
        /// </summary>
        internal void Move(int value)
        {
            Top = Math.Max(0, Top + value);
        }

        /// <summary>
        /// Returns both references to the root without changing the tree.
        /// </summary>
        internal void Release()
        {
            ObjectItemLinger = ObjectItem;
            ObjectItemPointer = ObjectItem;
        }

        /// <summary>
        /// Replaces the whole tree with a fresh root named "root"; nothing of the old tree is
        /// written out.
        /// </summary>
        internal void Reset()
        {
            Expression _memory = Expression.MakeExpressionDefault(true, null, null);
            ObjectItem = _memory;
            ObjectItemLinger = _memory;
            ObjectItemPointer = _memory;
        }

        /// <summary>
        /// Adds a child named name under the pointer and steps into it, remembering the old pointer
        /// in Linger. When the name already exists nothing is added and nothing moves, which is why
        /// Branch follows each Unlock with Enter: together they reach the child whether it was new
        /// or already there.
        /// </summary>
        internal void Unlock(string name)
        {
            Expression expression = ObjectItemPointer as Expression;

            bool exists = false;
            foreach (object item_1 in expression.ArrayList)
            {
                Expression _expression_1 = item_1 as Expression;
                if (_expression_1.ObjectItem.ToString() == name)
                {
                    exists = true;
                }
                else false.ToString();
            }

            Expression _memory = Expression.Runtime_MakeExpressionDefault(name, null);
            if(exists == false)
            {
                ObjectItemLinger = ObjectItemPointer;
                ObjectItemPointer = _memory;
            }
            else false.ToString();
            if(exists == false)
            {
                expression.ArrayList.Add(_memory);
            }
            else false.ToString();
        }

        /// <summary>
        /// Clears the screen once with the chosen colours, then loops until escape or end of input;
        /// the returned Program holds the tree and log as last edited.
        /// </summary>
        internal static Program MakeProgramDefault(object objectItem, int top)
        {
            Program result = null;
            VoidProgramClear();
            Program memory;
            StringBuilder builder = new StringBuilder();
            memory = new Program(objectItem, builder, top);
            while (true)
            {
                Console.Clear();
                // The tree is printed indented by one tab, or the raw value if ObjectItem is not
                // an Expression.
                string prompt = string.Join('\n'.ToString(), new string[]
                {
                    string.Empty,
                    string.Empty + "\to: This is object writer .",
                    string.Empty
                    ,
                    string.Empty + (memory.ObjectItem is Expression ? Expression.IndentExpressionDefault(memory.ObjectItem as Expression, 1) : memory.ObjectItem),
                });
                Console.Out.WriteLine(prompt);
                VoidProgramPrompt(0, memory.Top, memory.GetBuilderWithIndent(1));
                // ReadLine returns null at end of input, which ends the program as escape does.
                string line = Console.In.ReadLine();
                if(line == "escape" || line == null)
                {
                    break;
                }
                else false.ToString();
                // Split with no arguments breaks on whitespace and keeps empty pieces, so "lock
                // a" with two spaces gives three pieces and matches no command.
                string[] split = line.Split();
                // Commands are matched after ToLower, so "FLUSH" works, but arguments keep their
                // case; a line matching no command only goes through the log trim.
                if(split.Length == 1)
                {
                    string command = split[0];
                    if (command.ToLower() == "release")
                    {
                        memory.Release();
                        memory.Builder.Insert(0, "Ivoked `release` .\n");
                    }
                    else false.ToString();

                    if (command.ToLower() == "reset")
                    {
                        memory.Reset();
                        memory.Builder.Insert(0, "Ivoked `reset` .\n");
                    }
                    else false.ToString();

                    if(command.ToLower() == "flush")
                    {
                        memory.Flush();
                        memory.Builder.Insert(0, "Ivoked `flush` .\n");
                    }
                    else false.ToString();
                }
                else false.ToString();
                if(split.Length == 2)
                {
                    string command = split[0];
                    string argument = split[1];

                    if (command.ToLower() == "lock")
                    {
                        memory.Lock(argument);
                        memory.Builder.Insert(0, "Ivoked `lock` with `" + argument + "` .\n");
                    }
                    else false.ToString();

                    if (command.ToLower() == "unlock")
                    {
                        memory.Unlock(argument);
                        memory.Builder.Insert(0, "Ivoked `unlock` with `" + argument + "` .\n");
                    }
                    else false.ToString();

                    int offset;
                    // A non-integer argument such as "move x" fails TryParse and is ignored with
                    // no log entry.
                    if(command.ToLower() == "move" && int.TryParse(argument, out offset))
                    {
                        memory.Move(offset);
                        memory.Builder.Insert(0, "Ivoked `move` with `" + argument + "` .\n");
                    }
                    else false.ToString();

                    if(command.ToLower() == "branch")
                    {
                        memory.Branch(argument);
                        memory.Builder.Insert(0, "Ivoked `branch` with `" + argument + "` .\n");
                    }
                    else false.ToString();
                }
                else false.ToString();
                // The log is trimmed after every line read: when it holds a seventh piece (six
                // lines plus the trailing empty part, or a seventh line), the last piece is
                // dropped. New lines go to the front, so the oldest falls off.
                split = memory.Builder.ToString().Split(new string[]{ "\n" }, System.StringSplitOptions.None);
                int count = split.Length - 1;
                // Checking for exactly six is enough: one line adds at most one entry, and a trim
                // joins six pieces with no trailing '\n', bringing count back to five.
                if(count == 6)
                {
                    string[] memory_array = new string[count];
                    Array.Copy(split, memory_array, count);
                    memory.Builder.Length = 0;
                    string memory_string = string.Join('\n'.ToString(), memory_array);
                    memory.Builder.Append(memory_string);
                }
                else false.ToString();
            }
            result = memory;
            return result;
        }

        /// <summary>
        /// Colours are set before clearing so the whole window takes the magenta background; later
        /// Console.Clear calls in the loop keep these colours.
        /// </summary>
        internal static void VoidProgramClear()
        {
            Console.BackgroundColor = ConsoleColor.Magenta;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.Clear();
        }

        /// <summary>
        /// Draws the label at row top with the log below it, then puts the cursor back on the
        /// label's row.
        /// </summary>
        internal static void VoidProgramPrompt(int left, int top, string builder)
        {
            Console.CursorLeft = left;
            Console.CursorTop = top;
            Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop);
            string prompt = string.Join('\n'.ToString(), new string[]
            {
                string.Empty + "\tPrompt: ",
                string.Empty,
                string.Empty + builder,
            });
            Console.Out.WriteLine(prompt);
            // Column 16 is just past the label: a tab to column 8 with eight-column tab stops,
            // plus the eight characters of "Prompt: ", so typed text follows the label.
            Console.CursorLeft = 16;
            Console.CursorTop = top;
            Console.SetCursorPosition(Console.CursorLeft, Console.CursorTop);
        }
    }
}
