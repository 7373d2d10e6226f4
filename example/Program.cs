using System;
using Resto.Front.Api;
using Resto.Front.Api.Data.Organization;

namespace Example
{
    /// <summary>
    /// Does the host's part: sets its log and operations, creates the plug-in and disposes it after a
    /// line on standard input or its end. Arguments: terminal name, terminals group name, restaurant
    /// name, department code, company name.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            PluginContext.Log = new ConsoleLog();
            PluginContext.Operations = new HostOperations(args);
            // The host checks the plug-in's licence before it creates it; nothing checks it here.
            using (new Plugin.EntryPoint())
            {
                Console.ReadLine();
            }
        }
    }

    public sealed class ConsoleLog : ILog
    {
        public void Info(string message) => Console.WriteLine("INFO " + message);
        public void Warn(string message) => Console.WriteLine("WARN " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);

        public void Error(string message, Exception exception) =>
            Console.WriteLine($"ERROR {message} {exception.GetType().Name}: {exception.Message}");
    }

    /// <summary>
    /// Answers from the arguments; one left out or empty makes its lookup answer null.
    /// </summary>
    public sealed class HostOperations : IOperationService
    {
        private readonly ITerminal _terminal;
        private readonly ITerminalsGroup _terminalsGroup;
        private readonly IRestaurant _restaurant;

        public HostOperations(params string[] args)
        {
            string Arg(int index) => index < args.Length && args[index] != "" ? args[index] : null;
            _terminal = Arg(0) == null ? null : new Terminal(Guid.NewGuid(), Arg(0));
            _terminalsGroup = Arg(1) == null ? null : new TerminalsGroup(Guid.NewGuid(), Arg(1));
            _restaurant = Arg(2) == null ? null : new Restaurant(Arg(2), Arg(3), Arg(4), Guid.NewGuid());
        }

        public ITerminal GetHostTerminal() => _terminal;
        public ITerminalsGroup GetHostTerminalsGroup() => _terminalsGroup;
        public IRestaurant GetHostRestaurant() => _restaurant;

        private sealed record Terminal(Guid Id, string Name) : ITerminal;
        private sealed record TerminalsGroup(Guid Id, string Name) : ITerminalsGroup;
        private sealed record Restaurant(string Name, string DepartmentCode, string CompanyName, Guid DepartmentId)
            : IRestaurant;
    }
}
