// Stand-in for the Eco game server's assemblies: it holds only what the RolePlay mod calls.
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Utils;
using Eco.Shared.Voxel;
using System.Diagnostics;
using System.Numerics;

namespace Eco.Core.Utils
{
    public static class ProfanityFilter
    {
        // The stand-in has no word list.
        public static string Clean(string text) => text;
    }
}

namespace Eco.Shared.IoC
{
    public static class ServiceHolder<T>
    {
        public static T Obj { get; set; }
    }
}

namespace Eco.Shared.Localization
{
    public readonly record struct LocString(string Text)
    {
        public static implicit operator string(LocString text) => text.Text;
    }

    public static class Localizer
    {
        public static LocString Do(FormattableString text) => new(text.ToString());
        public static LocString DoStr(string text) => new(text);
    }
}

namespace Eco.Shared.Networking
{
    public class Client
    {
        public List<string> Shown { get; } = new();
    }
}

namespace Eco.Shared.Utils
{
    public class Result
    {
        public bool Success { get; init; }
        /// <summary>
        /// The message is dropped and Success stays false, while Eco's Result keeps the message.
        /// </summary>
        public static Result Fail(LocString message) => new();
        public static Result FailLocStr(string message) => new();
    }

    public static class RandomUtil
    {
        public static bool CoinToss() => Random.Shared.Next(2) == 0;
    }

    public static class Text
    {
        public static string Color(string color, string text) => $"<color=#{color}>{text}</color>";
    }
}

namespace Eco.Shared.Voxel
{
    public static class World
    {
        // The stand-in's world does not wrap.
        public static float WrappedDistance(Vector3 a, Vector3 b) => Vector3.Distance(a, b);

        extension(Vector3 position)
        {
            public (int X, int Y, int Z) XYZi => ((int)position.X, (int)position.Y, (int)position.Z);
        }
    }
}

namespace Eco.Simulation.Time
{
    public static class WorldTime
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        public static double Seconds => clock.Elapsed.TotalSeconds;
    }
}

namespace Eco.Gameplay.Players
{
    public class User
    {
        public string Name { get; init; }
        public Vector3 Position { get; init; }
        public Client Client { get; } = new();
        public void Error(LocString message) => Client.Shown.Add(message);
        public void ErrorLocStr(string message) => Client.Shown.Add(message);
    }

    public static class UserManager
    {
        public static UserConfig Config { get; } = new();
    }

    public class UserConfig
    {
        public UserPermission UserPermission { get; } = new();
    }

    public class UserPermission
    {
        public HashSet<User> MuteList { get; } = new();
    }
}

namespace Eco.Gameplay.GameActions
{
    public class ChatSent
    {
        public string Tag { get; init; }
        public (int X, int Y, int Z) ActionLocation { get; init; }
        public User Citizen { get; init; }
        public string Message { get; init; }
    }

    public static class GameActionManager
    {
        // The stand-in server has no laws: every action is allowed.
        public static Result TryPerform(ChatSent action) => new() { Success = true };
    }
}

namespace Eco.Gameplay.Systems.Messaging.Chat.Channels
{
    public enum SpecialChannel { General }

    public class Channel
    {
        public string ChatTag { get; init; }
        public List<User> ChatRecipients { get; } = new();
    }

    public class ChannelManager
    {
        public static ChannelManager Obj { get; } = new();
        readonly Dictionary<SpecialChannel, Channel> channels = new();

        public Channel Get(SpecialChannel channel) => channels.TryGetValue(channel, out var found) ? found : channels[channel] = new Channel { ChatTag = channel.ToString() };
    }
}

namespace Eco.Gameplay.Systems.Messaging.Chat
{
    public interface IChatManager { }

    public class ChatMessage
    {
        /// <summary>
        /// The sender is ignored here, while Eco's ChatMessage keeps it.
        /// </summary>
        public ChatMessage(User sender, Channel receiver, LocString text)
        {
            Receiver = receiver;
            Text = text;
        }

        public Channel Receiver { get; }
        public string Text { get; set; }
        public double TimeSeconds { get; set; }
        public string ToBson(Client client) => Text;
    }

    public class ChatSettings
    {
        // The stand-in has no chat tabs.
        public void EnsureTabExistsForReceiver(User user, Channel receiver) { }
    }

    public class ChatManager : IChatManager
    {
        public static Action<ChatMessage> MessageSent = delegate { };
        public ChatSettings GetSettingsForUser(User user) => new();
        /// <summary>
        /// This stub records the data on the client instead of sending it.
        /// </summary>
        public void RPC(string method, Client client, string data) => client.Shown.Add(data);
    }
}

namespace Eco.Gameplay.Systems.Messaging.Chat.Commands
{
    public interface IChatCommandHandler { }

    public enum ChatAuthorizationLevel { User }

    public class ChatCommandAttribute(string helpText) : Attribute
    {
        public string HelpText { get; } = helpText;
    }

    public class ChatSubCommandAttribute(string parent, string helpText, string shortCut, ChatAuthorizationLevel level) : ChatCommandAttribute(helpText)
    {
        public string Parent { get; } = parent;
        public string ShortCut { get; } = shortCut;
        public ChatAuthorizationLevel Level { get; } = level;
    }
}
