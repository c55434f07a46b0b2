// Stand-in for the streaming platform's chat client: joins one channel of the chat service's
// stand-in (StreamChat.ChatService), receives the viewers' messages and notices (subs, bits) and
// sends messages to the channel. It connects nowhere.
using System;

namespace StreamChat
{
    public class ChatClient
    {
        /// <summary>A viewer's chat line: user name, text.</summary>
        public Action<string, string> MessageReceived;

        /// <summary>A viewer's subscription notice: user name, plan.</summary>
        public Action<string, int> Subscribed;

        /// <summary>A viewer's bits notice: user name, amount.</summary>
        public Action<string, int> BitsReceived;

        public string Channel { get; private set; }

        public void JoinChannel(string channel)
        {
            Channel = channel;
            ChatService.Join(this);
        }

        /// <summary>Sends a line to the joined channel; a client that joined none sends nothing.</summary>
        public void SendMessage(string text)
        {
            if (Channel != null)
            {
                ChatService.Post(Channel, text);
            }
        }

        public void Disconnect()
        {
            ChatService.Leave(this);
            Channel = null;
        }
    }
}
