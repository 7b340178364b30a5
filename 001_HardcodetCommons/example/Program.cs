/*
 * Shows TimeGuard timing a using block, with its callback given the elapsed milliseconds when the
 * block ends. It also shows both forms of Ensure.ArgumentNotNull, an explicit name string or a
 * lambda, each rejecting null with an ArgumentNullException.
 */
using System;
using System.Threading;
using Hardcodet.Commons;
using Hardcodet.Commons.Diagnostics;


namespace Hardcodet.Commons.Example
{
    class Program
    {
        static void Main()
        {
            using (new TimeGuard(ms => Console.WriteLine("block took {0} ms", ms)))
            {
                Thread.Sleep(50);
            }

            string customerName = null;
            try
            {
                Ensure.ArgumentNotNull(customerName, "customerName");
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("rejected: {0}", e.ParamName);
            }

            try
            {
                // The lambda form takes ParamName from the captured variable, so this catch also
                // prints customerName.
                Ensure.ArgumentNotNull(() => customerName);
            }
            catch (ArgumentNullException e)
            {
                Console.WriteLine("rejected: {0}", e.ParamName);
            }
        }
    }
}
