using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace syraVikClient.Helpers
{
    /// <summary>
    /// Проверка окружения
    /// </summary>
    static class VMChecker
    {
        /// <summary>
        /// возвращает True, если основная ОС — любая серверная ОС Windows
        /// </summary>
        private const int OS_ANYSERVER = 29;

        /// <summary>
        /// резолв
        /// </summary>
        /// <param name="os"></param>
        /// <returns></returns>
        [DllImport("shlwapi.dll", SetLastError = true, EntryPoint = "#437")]
        private static extern bool IsOS(int os);

        /// <summary>
        /// Registers the resolver when the class is first used, so assemblies embedded in this one
        /// can be loaded.
        /// </summary>
        static VMChecker()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// подключение сборок
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Looks for the missing assembly as an embedded resource named
            // "syraVikCOMClient.Deploy.<name>.dll".
            string resourceName = string.Concat("syraVikCOMClient.Deploy.", new AssemblyName(args.Name).Name, ".dll");

            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName))
            {
                if (stream != null)
                {
                    byte[] assemblyData = new byte[stream.Length];
                    // One Read call is assumed to fill the whole buffer.
                    stream.Read(assemblyData, 0, assemblyData.Length);
                    return Assembly.Load(assemblyData);
                }
            }

            // Returning null lets the runtime go on with its normal resolution failure.
            return null;
        }

        /// <summary>
        /// Проверка на VM
        /// </summary>
        /// <returns></returns>
        internal static bool CheckIsVirtual()
        {
            var machine = new com.softwarekey.Client.Licensing.VirtualMachineValidation();
            // Validate must run before IsVirtual is read.
            machine.Validate();

            return machine.IsVirtual;
        }

        /// <summary>
        /// Проверка на виндовый сервер
        /// </summary>
        /// <returns></returns>
        internal static bool IsWindowsServer()
        {
            return IsOS(OS_ANYSERVER);
        }
    }
}
