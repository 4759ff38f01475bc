/*
 * Tests run the plugin's EntryPoint against the host context that each test's constructor sets,
 * then check the lines that reach the host log. HostLog writes into a StringWriter, and Lines
 * splits that text into whole lines for the assertions. Order changes come from a Subject, so a
 * test can push a change and check afterwards that no observer is left.
 */
using System;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Runtime.InteropServices;
using Resto.Front.Api;
using Sentry;
using Xunit;

namespace Plugin.Tests
{
    // One class, since the host context, Serilog's logger and the Sentry SDK are static.
    public class EntryPointTests
    {
        readonly StringWriter log = new StringWriter();
        readonly Subject<OrderChange> orders = new Subject<OrderChange>();

        public EntryPointTests()
        {
            // xUnit builds a new instance for each test, so every test gets its own writer and
            // subject, and the static context is set again here.
            PluginContext.Log = new HostLog(log);
            PluginContext.Operations = new HostOperations(new Terminal(Guid.NewGuid(), "Till"), new Restaurant("Cafe", "7"));
            PluginContext.Notifications = new HostNotifications(orders);
        }

        string[] Lines => log.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void StartMessageReachesHostLogAndSentry()
        {
            using (new EntryPoint())
            {
                Assert.StartsWith("Warn Start project:", Lines.Single());
                Assert.NotEqual(SentryId.Empty, SentrySdk.LastEventId);
            }
        }

        [Fact]
        public void OrderChangesAreLoggedUntilStop()
        {
            var plugin = new EntryPoint();
            orders.OnNext(new OrderChange(new Order(12), EventType.Updated));
            plugin.Dispose();
            Assert.Contains("Info Order 12 Updated", Lines);
            Assert.False(orders.HasObservers);
            Assert.Equal("Info Plugin stopped.", Lines.Last());
        }

        [Fact]
        public void ErrorReachesHostLogWithItsException()
        {
            using (new EntryPoint())
            {
                Serilog.Log.Error(new InvalidOperationException("boom"), "Failed");
            }
            Assert.Contains("Error Failed boom", Lines);
        }

        [Fact]
        public void FailedStartIsLoggedNotThrown()
        {
            // With no Operations the start fails, yet the test expects an Error line first and the
            // stop line last, so Dispose still runs its stop path.
            PluginContext.Operations = null;
            new EntryPoint().Dispose();
            Assert.StartsWith("Error ", Lines.First());
            Assert.Equal("Info Plugin stopped.", Lines.Last());
        }

        [Fact]
        public void FailedUnsubscriptionIsLoggedUnlessComObjectIsGone()
        {
            // HostLog writes the message and then the exception's message, so this line means both
            // read "gone".
            Assert.Contains("Error gone gone", Stop(new InvalidOperationException("gone")));
            Assert.DoesNotContain(Stop(new InvalidComObjectException()), line => line.StartsWith("Error"));
        }

        string[] Stop(Exception unsubscribeError)
        {
            // Stop runs twice in one test, so the log is cleared first to leave only this run's
            // lines.
            log.GetStringBuilder().Clear();
            // The function returned by Observable.Create runs when the subscription is disposed,
            // so unsubscribing throws the given exception.
            PluginContext.Notifications = new HostNotifications(Observable.Create<OrderChange>(_ => () => throw unsubscribeError));
            new EntryPoint().Dispose();
            Assert.Equal("Info Plugin stopped.", Lines.Last());
            return Lines;
        }
    }
}
