// Stand-in for WpfPermutations.Permutations: calls a function with every ordering of an array's
// items (Heap's algorithm, each ordering in a fresh array) until the function returns true.
using System;

namespace WpfPermutations
{
    public static class Permutations
    {
        /// <summary>
        /// Returns true if the function stopped the run by returning true.
        /// </summary>
        public static bool ForAllPermutation<T>(T[] items, Func<T[], bool> funcExecuteAndTellIfShouldStop)
        {
            T[] work = (T[])items.Clone();
            int[] counters = new int[work.Length];
            if (funcExecuteAndTellIfShouldStop((T[])work.Clone()))
            {
                return true;
            }
            int i = 1;
            while (i < work.Length)
            {
                if (counters[i] < i)
                {
                    int swapIndex = i % 2 == 0 ? 0 : counters[i];
                    T temp = work[swapIndex];
                    work[swapIndex] = work[i];
                    work[i] = temp;
                    if (funcExecuteAndTellIfShouldStop((T[])work.Clone()))
                    {
                        return true;
                    }
                    counters[i]++;
                    i = 1;
                }
                else
                {
                    counters[i] = 0;
                    i++;
                }
            }
            return false;
        }
    }
}
