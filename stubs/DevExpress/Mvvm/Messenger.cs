// Stand-in for DevExpress (not served here): DevExpress.Mvvm.Messenger.
// Touches no WPF type, so the tests run it without a WPF runtime.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Mvvm
{
    /// <summary>
    /// Delivers a message to every action registered for exactly its type, in registration order,
    /// on the sender's thread.
    /// </summary>
    public class Messenger
    {
        public static Messenger Default { get; } = new Messenger();

        private readonly List<(object Recipient, Type Type, Delegate Action)> registrations =
            new List<(object, Type, Delegate)>();

        public void Register<TMessage>(object recipient, Action<TMessage> action)
        {
            lock (registrations)
                registrations.Add((recipient, typeof(TMessage), action));
        }

        public void Send<TMessage>(TMessage message)
        {
            List<Action<TMessage>> actions;
            lock (registrations)
                actions = registrations.Where(r => r.Type == typeof(TMessage))
                    .Select(r => (Action<TMessage>)r.Action).ToList();
            foreach (var action in actions)
                action(message);
        }
    }
}
