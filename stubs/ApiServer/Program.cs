// Stand-in for the remote services server (the real one cannot be had here).
using System;

namespace ApiServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                ApiServer.Create(args).Run();
                return 0;
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
