/*
 * Builds and prints a tree of nodes, where each Expression holds a value in ObjectItem and its
 * child Expressions in ArrayList. MakeExpressionDefault fills in missing parts, so every node it
 * builds has a non-null value and list. ToString joins a header with an outline from
 * TraverseExpressionDefault, which walks the tree depth first. IndentExpressionDefault shifts that
 * whole printout right by tabs for display.
 */
using System;
using System.Collections;

namespace Core
{
    internal class Expression
    {
        internal object ObjectItem;
        internal ArrayList ArrayList;
        /// <summary>
        /// Read only by ToString's header; the tree walk and Program's file output go by
        /// ObjectItem's text instead.
        /// </summary>
        internal bool IsRoot;

        internal Expression()
        {
        }

        ~Expression()
        {
        }

        override public string ToString()
        {
            // Reading ArrayList.Count needs a non-null list, which nodes from
            // MakeExpressionDefault always have; the outline at the end comes from
            // TraverseExpressionDefault.
            string result = string.Join('\n'.ToString(), new string[]
            {
                string.Empty + "Expression :: {",
                string.Empty + ".compress",
                string.Empty + "\t~01 IsRoot: " + this.IsRoot.ToString(),
                string.Empty + ".compress-raw",
                string.Empty + "\t~02 ObjectItem: . . .",
                string.Empty + "\t~03 ArrayList: . . . " + string .Format("[{0}]", ArrayList.Count) ,
                string.Empty + "}",
                string.Empty,
                string.Empty + "~10 ObjectItem:" ,
                string.Empty + string.Empty,
                string.Empty + "~20 ArrayList:" ,
                string.Empty + string.Empty,
                string.Empty + "~30 . . . . ."  ,
                string.Empty + TraverseExpressionDefault(this),
            });
            return result;
        }

        internal Expression(bool isRoot, object objectItem, ArrayList arrayList)
        {
            IsRoot = isRoot;
            ObjectItem = objectItem;
            ArrayList = arrayList;
        }

        /// <summary>
        /// Every line of ToString's text gets value tabs in front, empty lines included, and lines
        /// are rejoined with '\n', so the line count is unchanged; with value 1, "Expression :: {"
        /// becomes a tab followed by that text.
        /// </summary>
        internal static string IndentExpressionDefault(Expression expression, int value)
        {
            string result = null;
            string[] array = expression.ToString().Split(new string[]{ "\n" }, System.StringSplitOptions.None);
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
        /// A null value becomes the empty string, or "root" when isRoot is set, and a null list
        /// becomes a new empty one; given values are kept as they are.
        /// </summary>
        internal static Expression MakeExpressionDefault(bool isRoot, object objectItem, ArrayList arrayList)
        {
            Expression result = null;
            if(objectItem == null)
            {
                objectItem = string.Empty;
                if (isRoot)
                {
                    objectItem = objectItem.ToString() + "root";
                }
                else false.ToString();
            }
            else false.ToString();
            if(arrayList == null)
            {
                arrayList = new ArrayList();
            }
            else false.ToString();
            Expression memory = new Expression(isRoot, objectItem, arrayList);
            result = memory;
            return result;
        }

        /// <summary>
        /// Program's Lock and Unlock build each named child here, passing a null list so each
        /// starts with no children.
        /// </summary>
        internal static Expression Runtime_MakeExpressionDefault(object objectItem, ArrayList arrayList)
        {
            Expression result = null;
            result = MakeExpressionDefault(false, objectItem, arrayList);
            return result;
        }

        internal static string TraverseExpressionDefault(Expression expression)
        {
            string result = null;
            result = TraverseExpressionDefaultDefault(expression, expression.ObjectItem, expression.ArrayList);
            return result;
        }

        internal static string TraverseExpressionDefaultDefault(Expression expression, object objectItem, ArrayList arrayList)
        {
            string result = null;
            result = TraverseExpressionDefaultDefaultDefault(1, string.Empty, expression, objectItem, arrayList);
            return result;
        }

        /// <summary>
        /// Emits one line per node in list order: layer '&gt;' marks, a space, then the value's
        /// text. Starting at layer 1, a root with child "a", whose child is "b", gives "&gt; root",
        /// "&gt;&gt; a", "&gt;&gt;&gt; b". The string is threaded through each call, so a child's
        /// lines come after its parent's and before the next sibling's.
        /// </summary>
        internal static string TraverseExpressionDefaultDefaultDefault(int layer, string builder, Expression expression, object objectItem, ArrayList arrayList)
        {
            string result = null;
            string memory = string.Empty + new string('>', layer) + " " + objectItem.ToString() + "\n";
            builder = builder + memory;
            foreach (object item_1 in arrayList)
            {
                int _layer = layer + 1;
                Expression _expression = item_1 as Expression;
                builder = TraverseExpressionDefaultDefaultDefault(_layer, builder, _expression, _expression.ObjectItem, _expression.ArrayList);
            }
            result = builder;
            return result;
        }
    }
}
