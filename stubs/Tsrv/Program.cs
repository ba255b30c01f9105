// Stand-in for the fiscal token service (СКО): the console start. It prints each request's action
// and what its printer prints until it is stopped.
using System;
using System.Threading;

namespace Tsrv
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: mono Tsrv.exe <url> <token serial> <pin>");
                return 2;
            }

            new TokenService(args[0], args[1], args[2], Console.Out).Start();
            Console.WriteLine("Fiscal token service stand-in listening on " + args[0]);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
