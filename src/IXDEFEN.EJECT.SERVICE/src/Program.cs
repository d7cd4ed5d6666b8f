/*
 * Entry point: hands a new EjectService to the service control manager.
 */
using System.ServiceProcess;

using Microsoft.Win32;

namespace EjectService
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new EjectService());
        }
    }
}
