/*
 * Computes the additions and deletions that turn one array into another, using Hirschberg's
 * divide-and-conquer longest common subsequence method, which keeps only two table rows at a time.
 * Align splits the first range at its midpoint, uses ForwardDPA and ReverseDPA to choose the split
 * in the second range, and recurses until a base case emits actions. Every call shares one action
 * list and one running adjusted index, so actions come out in position order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Torrerix.Sii.Utilities
{
    /// <summary>
    /// This class extracts a comparison between both tables:
    /// Added or deleted lines.
    /// </summary>
    internal static class Hirschberg<T>
    {
        /// <summary>
        /// Aligns the specified o1.
        /// </summary>
        public static List<ChangeAction> Compare(T[] o1, T[] o2, Func<T, T, bool> equals)
        {
            // adjustedIndex walks the resulting sequence: it advances on each added or matched
            // element but not on deletions, so each action records where in the new array it
            // applies.
            int adjustedIndex = 0;
            var actions = new List<ChangeAction>();
            Align(o1, 0, o1.Length, o2, 0, o2.Length, equals, ref adjustedIndex, ref actions);
            return actions;
        }

        /// <summary>
        /// Only the first array from startIndex onward is compared with the whole second array, and
        /// adjusted positions start at startIndex.
        /// </summary>
        public static List<ChangeAction> Compare(T[] o1, int startIndex, T[] o2, Func<T, T, bool> equals)
        {
            int adjustedIndex = startIndex;
            var actions = new List<ChangeAction>();
            Align(o1, startIndex, o1.Length, o2, 0, o2.Length, equals, ref adjustedIndex, ref actions);
            return actions;
        }

        /// <summary>
        /// Forwards the DPA.
        /// </summary>
        private static int[,] ForwardDPA(T[] list1, int p1, int p2, T[] list2, int q1, int q2, Func<T,T,bool> equals)
        {
            // Two rows, picked by i % 2, hold the LCS lengths of list1[p1..i) against each prefix
            // list2[q1..j); the final row sits at index p2 % 2, and columns below q1 are never
            // written.
            int[,] F = new int[2, q2 + 1];
            F[p1 % 2, q1] = 0;
            for (int j = q1 + 1; j <= q2; j++)
            {
                F[p1 % 2, j] = 0;
            }
            for (int i = p1 + 1; i <= p2; i++)
            {
                F[i % 2, q1] = 0;
                for (int j = q1 + 1; j <= q2; j++)
                {
                    T o=list1[i - 1];
                    if (o!=null && equals(o, list2[j - 1]))
                    {
                        F[i % 2, j] = F[(i - 1) % 2, j - 1] + 1;
                    }
                    else
                    {
                        F[i % 2, j] = Math.Max(F[(i - 1) % 2, j], F[i % 2, j - 1]);
                    }
                }
            }
            return F;
        }

        /// <summary>
        /// Reverses the DPA.
        /// </summary>
        private static int[,] ReverseDPA(T[] list1, int p1, int p2, T[] list2, int q1, int q2, Func<T, T, bool> equals)
        {
            // Mirrors ForwardDPA over suffixes: after the loop, the row at p1 % 2 holds the LCS
            // lengths of list1[p1..p2) against each list2[j..q2).
            int[,] F = new int[2, q2 + 1];
            F[p2 % 2, q2] = 0;
            for (int j = q2 - 1; j >= q1; j--)
            {
                F[p2 % 2, j] = 0;
            }
            for (int i = p2 - 1; i >= p1; i--)
            {
                F[i % 2, q2] = 0;
                for (int j = q2 - 1; j >= q1; j--)
                {
                    T o = list1[i];
                    if (o!=null && equals(o, list2[j]))
                    {
                        F[i % 2, j] = F[(i + 1) % 2, j + 1] + 1;
                    }
                    else
                    {
                        F[i % 2, j] = Math.Max(F[(i + 1) % 2, j], F[i % 2, j + 1]);
                    }
                }
            }
            return F;
        }

        /// <summary>
        /// Aligns the specified p1.
        /// </summary>
        private static void Align(T[] list1, int p1, int p2, T[] list2, int q1, int q2, Func<T, T, bool> equals, ref int adjustedIndex, ref List<ChangeAction> actions)
        {
            if (p2 <= p1)
            {
                for (int j = q1; j < q2; j++)
                {
                    actions.Add(new ChangeAction(ChangeType.Add, adjustedIndex, p1, j));
                    ++adjustedIndex;
                }
                return;
            }

            // With nothing left in the second range, every remaining first element is deleted, all
            // at the same adjusted index, because deletions do not advance it.
            if (q2 <= q1)
            {
                for (int i = p1; i < p2; i++)
                {
                    actions.Add(new ChangeAction(ChangeType.Del, adjustedIndex, i, -1));
                }
                return;
            }

            // A single element matches at most once, at the first equal element of the second
            // range; every other element is added, and if none matched, the element is deleted
            // after the additions.
            if (p2 - 1 == p1)
            {
                T y = list1[p1];
                bool headChanged = false;
                for (int j = q1; j < q2; j++)
                {
                    if (!headChanged && equals(list2[j],y))
                    {
                        ++adjustedIndex;
                        headChanged = true;
                    }
                    else
                    {
                        actions.Add(new ChangeAction(ChangeType.Add, adjustedIndex, p1, j));
                        ++adjustedIndex;
                    }
                }
                if (!headChanged)
                {
                    actions.Add(new ChangeAction(ChangeType.Del, adjustedIndex, p1, -1));
                }
                return;
            }

            int pm = (p1 + p2) / 2;

            int[,] F = ForwardDPA(list1, p1, pm, list2, q1, q2,equals);
            int[,] R = ReverseDPA(list1, pm, p2, list2, q1, q2, equals);

            int max = int.MinValue;
            int qm = q1;
            // The split column gives the largest forward plus reverse LCS length, and the strict
            // comparison keeps the first such column. Example: o1 [A,B] and o2 [A,C] give pm 1 and
            // sums 0,1,1, so qm is 1; [A] matches [A], then [B] against [C] yields Add at 1 and
            // Del at 2.
            for (int j = q1; j <= q2; j++)
            {
                if (F[pm % 2, j] + R[pm % 2, j] > max)
                {
                    max = F[pm % 2, j] + R[pm % 2, j];
                    qm = j;
                }
            }
            Align(list1, p1, pm, list2, q1, qm, equals, ref adjustedIndex, ref actions);
            Align(list1, pm, p2, list2, qm, q2, equals, ref adjustedIndex, ref actions);
        }
    }
}
