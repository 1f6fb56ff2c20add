// Example: connects ClientWrapper to HOST PORT, then reads commands from standard input, one a
// line: a public ClientWrapper method's name and its arguments separated by spaces, e.g.
// "GetLastQuote NSE ABC". Every callback is printed with its results as CSV. "quit" or the end of
// input disconnects.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using syraVikCOMClient;
using syraVikCOMClient.Result;

namespace syraVikExample
{
    /// <summary>
    /// The caller's ICallbackService: prints each callback's name, its refState or message, and
    /// its results through their own CSV export.
    /// </summary>
    class ConsoleCallback : RealProxy
    {
        public DateTime LastCall = DateTime.Now;
        public readonly ManualResetEvent ConnectDone = new ManualResetEvent(false);

        public ConsoleCallback() : base(typeof(ICallbackService)) { }

        public override IMessage Invoke(IMessage message)
        {
            var call = (IMethodCallMessage)message;
            lock (this)
            {
                Console.WriteLine("== " + call.MethodName);
                foreach (var arg in call.Args)
                {
                    if (arg is string)
                        Console.WriteLine(arg);
                    else if (arg is IOperationResult)
                        Console.WriteLine("{0}: {1}", ((IOperationResult)arg).Success, ((IOperationResult)arg).Message);
                    else if (arg is ResultBase)
                        Console.Write(((ResultBase)arg).GetCsv());
                    else if (arg is string[])
                        Console.WriteLine(string.Join(Environment.NewLine, (string[])arg));
                    else if (arg is ResultBase[])
                        foreach (var line in ((ResultBase[])arg).SelectMany((x, i) => x.GetCsvLines().Skip(i == 0 ? 0 : 1)))
                            Console.WriteLine(line);
                }
                LastCall = DateTime.Now;
            }
            if (call.MethodName == "OnConnectComple" || call.MethodName == "OnConnectFailed")
                ConnectDone.Set();
            return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: syraVikExample HOST PORT");
                return;
            }
            var callback = new ConsoleCallback();
            var client = new ClientWrapper();
            client.Connect((ICallbackService)callback.GetTransparentProxy(), args[0], int.Parse(args[1]), false);
            callback.ConnectDone.WaitOne(TimeSpan.FromSeconds(60));

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    Run(client, words[0], words.Skip(1).ToArray());
                callback.LastCall = DateTime.Now;
            }

            // Lets the answers to the last commands arrive before disconnecting: waits while a
            // command or a callback came less than 2 s ago.
            var end = DateTime.Now.AddSeconds(15);
            while (DateTime.Now - callback.LastCall < TimeSpan.FromSeconds(2) && DateTime.Now < end)
                Thread.Sleep(100);
            client.Disconnect();
        }

        /// <summary>
        /// Calls the method of that name and argument count whose parameters the arguments convert
        /// to, preferring the one with the most parameters that are not strings.
        /// </summary>
        static void Run(ClientWrapper client, string name, string[] args)
        {
            var methods = typeof(ClientWrapper).GetMethods().Where(x => x.Name == name && x.GetParameters().Length == args.Length).ToList();
            if (methods.Count == 0)
            {
                Console.WriteLine("No method {0} with {1} arguments", name, args.Length);
                return;
            }
            var calls = methods.Select(x => new { Method = x, Values = Convert(x.GetParameters(), args) }).Where(x => x.Values != null)
                .OrderByDescending(x => x.Method.GetParameters().Count(p => p.ParameterType != typeof(string))).ToList();
            if (calls.Count == 0)
            {
                Console.WriteLine("The arguments of {0} don't convert to its parameters", name);
                return;
            }
            try
            {
                calls[0].Method.Invoke(client, calls[0].Values);
            }
            catch (TargetInvocationException ex)
            {
                Console.WriteLine("{0} failed: {1}", name, ex.InnerException.Message);
            }
        }

        static object[] Convert(ParameterInfo[] parameters, string[] args)
        {
            try
            {
                return parameters.Select((x, i) => System.Convert.ChangeType(args[i], x.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
