// Stand-in for the streaming platform's chat service: a server that is not here. It connects
// nowhere and checks no credentials. A client joins a channel; the viewers' side (the player's
// `chat`, `sub` and `bits` commands) reaches every client joined to a channel; each line a client
// sends is shown on standard output as "[chat] #channel: text".
using System;
using System.Collections.Generic;

namespace StreamChat
{
    public static class ChatService
    {
        private static readonly List<ChatClient> clients = new List<ChatClient>();

        internal static void Join(ChatClient client)
        {
            if (!clients.Contains(client))
            {
                clients.Add(client);
            }
        }

        internal static void Leave(ChatClient client)
        {
            clients.Remove(client);
        }

        internal static void Post(string channel, string text)
        {
            Console.Out.WriteLine("[chat] #" + channel + ": " + text);
        }

        /// <summary>A viewer writes a line in the chat.</summary>
        public static void Say(string user, string text)
        {
            foreach (ChatClient client in clients.ToArray())
            {
                client.MessageReceived?.Invoke(user, text);
            }
        }

        /// <summary>A viewer subscribes to the channel with a plan (1 to 4).</summary>
        public static void Subscribe(string user, int plan)
        {
            foreach (ChatClient client in clients.ToArray())
            {
                client.Subscribed?.Invoke(user, plan);
            }
        }

        /// <summary>A viewer cheers with an amount of bits.</summary>
        public static void Cheer(string user, int bits)
        {
            foreach (ChatClient client in clients.ToArray())
            {
                client.BitsReceived?.Invoke(user, bits);
            }
        }
    }
}
