/*
 * Hosts Service on a fixed local net.tcp endpoint and keeps the process alive until console input
 * arrives. A one-minute timer ends the process once Sage50APIHelper.LastActivity is more than an
 * hour old, so that shared static is what keeps the host running. GetService builds a client proxy
 * to the same address with the same binding.
 */
using Sage50Helper;
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;

namespace Sage50API
{
    public class Application
    {
        /// <summary>
        /// Host and client share this binding so their limits match: two-hour timeouts and
        /// int.MaxValue message and buffer sizes.
        /// </summary>
        private static readonly NetTcpBinding _netTcpBinding = new NetTcpBinding
        {
            ReceiveTimeout = new TimeSpan(2, 0, 0),
            SendTimeout = new TimeSpan(2, 0, 0),
            OpenTimeout = new TimeSpan(2, 0, 0),
            CloseTimeout = new TimeSpan(2, 0, 0),
            MaxBufferPoolSize = int.MaxValue,
            MaxBufferSize = int.MaxValue,
            MaxReceivedMessageSize = int.MaxValue
        };

        private static void Main(string[] args)
        {
            var serviceHost = new ServiceHost(typeof(Service));
            var uri = new Uri("net.tcp://localhost:5000/Sage50API");

            serviceHost.AddServiceEndpoint(typeof(IService), _netTcpBinding, uri);
            // Find returns the debug behavior ServiceHost adds by default.
            var serviceDebugBehavior = serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            serviceDebugBehavior.HttpHelpPageEnabled = false;
            serviceHost.Open();

            Sage50APIHelper.LastActivity = DateTime.Now;
            // The timer fires immediately, then every 60000 ms; LastActivity is set just before it
            // so the first tick does not exit.
            Timer timer = new Timer(TimerElapsed, null, 0, 60000);

            Console.WriteLine("Contoso Sage 50 API started @ " + DateTime.Now);
            Console.Read();
            // Holds a reference to the timer until Console.Read returns, so garbage collection
            // cannot stop its callbacks.
            GC.KeepAlive(timer);
        }

        public static IService GetService()
        {
            // This address must stay identical to the one the host listens on.
            var endpoint = new EndpointAddress("net.tcp://localhost:5000/Sage50API");
            var channelFactory = new ChannelFactory<IService>(_netTcpBinding, endpoint);
            return channelFactory.CreateChannel();
        }

        private static void TimerElapsed(object o)
        {
            // With LastActivity at 10:00 and a tick at 11:01, 10:00 is earlier than 10:01, so the
            // process exits.
            if (Sage50APIHelper.LastActivity < DateTime.Now.AddHours(-1))
            {
                Console.WriteLine("Exiting ...");
                Environment.Exit(0);
            }
        }
    }
}
