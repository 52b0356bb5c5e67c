// Stand-in for NewInsManager.dll, the maker's own program that the launcher downloads and that can't be had here.
using System;

namespace NewInsManager
{
    public class InsManagerProvider
    {
        public void Execute(string mode)
        {
            Console.WriteLine("NewInsManager started: " + mode);
        }
    }
}
