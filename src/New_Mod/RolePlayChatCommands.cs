/*
 * Adds role-play chat commands that wrap a player's text in a prefix and deliver it through the
 * General channel, either to players within a set distance of the sender or, for out-of-character
 * text, to everyone. Each public subcommand builds its text, then calls SendChatDistance or
 * SendChat, and both hand a ChatMessage to PrepareAndSend. PrepareAndSend checks the mute list,
 * cleans the text, stamps world time and asks the game action system for permission before sending
 * an RPC to each connected recipient in range. A nested handler exposes Shout and Whisper as
 * top-level commands that forward to the subcommands.
 */
using Eco.Core.Utils;
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Shared.IoC;
using Eco.Shared.Localization;
using Eco.Shared.Networking;
using Eco.Shared.Utils;
using Eco.Shared.Voxel;
using System;
using System.Linq;

namespace Eco.Mods.SOLDAFEN.RolePlay
{
    public class RolePlayChatCommands : IChatCommandHandler
    {
        const float defaultRange = 15;

        /// <summary>
        /// The empty body only gives the subcommands below a parent command named RP to attach to.
        /// </summary>
        [ChatCommand("Chat commands for Role Play.")]
        public static void RP(User user)
        {
        }

        [ChatSubCommand("RP", "Shout message for distance 50m", "s", ChatAuthorizationLevel.User)]
        public static void Shout(User user, string message = "")
        {
            // A null or empty message sends nothing and gives the user no feedback.
            if (string.IsNullOrEmpty(message)) { return; }

            // Shout reaches players up to 50 away, ten times the whisper range.
            SendChatDistance(user, Localizer.Do($"{user.Name} Shout: {message}"), 50);
        }

        [ChatSubCommand("RP", "Whisper message for distance 5m", "w", ChatAuthorizationLevel.User)]
        public static void Whisper(User user, string message = "")
        {
            if (string.IsNullOrEmpty(message)) { return; }

            SendChatDistance(user, Localizer.Do($"{user.Name} Whisper: {message}"), 5);
        }

        [ChatSubCommand("RP", "Your character action, from first person", "me", ChatAuthorizationLevel.User)]
        public static void Me(User user, string message = "")
        {
            if (string.IsNullOrEmpty(message)) { return; }

            // Putting the name before the text makes it read as an action, such as "IC: Name
            // waves".
            SendChatDistance(user, Localizer.Do($"IC: {user.Name} {message}"), defaultRange);
        }

        [ChatSubCommand("RP", "Action from third person view, you can describe something", "do", ChatAuthorizationLevel.User)]
        public static void Do(User user, string message = "")
        {
            if (string.IsNullOrEmpty(message)) { return; }

            // The sender's name is left out, so nearby players see only the description after
            // "IC:".
            SendChatDistance(user, Localizer.Do($"IC: {message}"), defaultRange);
        }

        [ChatSubCommand("RP", "Describes the situation nearby using multiple arguments", "todo", ChatAuthorizationLevel.User)]
        public static void ToDo(User user, string action = "", string description = "")
        {
            // A missing action returns silently, while an action without a description reports an
            // error to the user only.
            if (string.IsNullOrEmpty(action)) { return; }

            if (string.IsNullOrEmpty(description))
            {
                user.ErrorLocStr($"You should enter two arguments (action, description) for this command");
                return;
            }

            // For example, action "opens" and description "the door creaks" displays "IC: Name
            // opens * the door creaks".
            SendChatDistance(user, Localizer.Do($"IC: {user.Name} {action} * {description}"), defaultRange);
        }

        [ChatSubCommand("RP", "Attempt with two possible outcomes (Success or Fail)", "try", ChatAuthorizationLevel.User)]
        public static void Try(User user, string message = "")
        {
            // Unlike the other commands, empty input is not rejected but replaced with a default
            // phrase.
            if (string.IsNullOrEmpty(message)) { message = Localizer.DoStr("win in lottery"); }

            // CoinToss decides the outcome, shown in green for Success and red for Fail.
            var outcome = RandomUtil.CoinToss() ? Text.Color("42DA2D", Localizer.DoStr("Success")) : Text.Color("FD0404", Localizer.DoStr("Fail"));

            SendChatDistance(user, Localizer.Do($"IC: {user.Name} try {message} [ {outcome} ]"), defaultRange);
        }

        [ChatSubCommand("RP", "Out Of Character message", "ooc", ChatAuthorizationLevel.User)]
        public static void Ooc(User user, string message = "")
        {
            if (string.IsNullOrEmpty(message)) { return; }

            // SendChat passes float.MaxValue, which PrepareAndSend treats as no distance limit.
            SendChat(user, Localizer.Do($"{user.Name} OOC: {message}"));
        }



        private static Result SendChatDistance(User sender, LocString message, float range = defaultRange)
        {
            // The message is built for the General channel with no sender set; distance filtering
            // happens later in PrepareAndSend.
            var msg = new ChatMessage(null, ChannelManager.Obj.Get(SpecialChannel.General), message);
            return PrepareAndSend(sender, msg, range);
        }

        private static Result SendChat(User sender, LocString message)
        {
            var msg = new ChatMessage(null, ChannelManager.Obj.Get(SpecialChannel.General), message);
            return PrepareAndSend(sender, msg, float.MaxValue);
        }


        /// <summary>
        /// Sends an already built message with no distance limit.
        /// </summary>
        private static Result SendChat(User sender, ChatMessage message)
        {
            return PrepareAndSend(sender, message, float.MaxValue);
        }

        private static Result PrepareAndSend(User sender, ChatMessage message, float range)
        {
            // A muted sender gets an error and a failed result before the text is cleaned or sent.
            if (UserManager.Config.UserPermission.MuteList.Contains(sender))
            {
                var muteMessage = Localizer.DoStr("You are currently in the mute list and not allowed to use chat.");
                sender.Error(muteMessage);
                return Result.Fail(muteMessage);
            }

            //Clean message
            message.Text = ProfanityFilter.Clean(message.Text);
            message.TimeSeconds = Eco.Simulation.Time.WorldTime.Seconds;

            // If the text is empty after cleaning, nothing is sent and an "Empty message" failure
            // is returned.
            if (!string.IsNullOrEmpty(message.Text))
            {
                // The ChatSent action lets the game action system refuse the message, using the
                // channel tag and the sender's position.
                var result = Eco.Gameplay.GameActions.GameActionManager.TryPerform(new Eco.Gameplay.GameActions.ChatSent() { Tag = message.Receiver.ChatTag, ActionLocation = sender.Position.XYZi, Citizen = sender, Message = message.Text });
                if (result.Success)
                {
                    var chatManager = ServiceHolder<IChatManager>.Obj as ChatManager;

                    // Makes sure the sender has a chat tab for the General channel before the
                    // message arrives.
                    chatManager.GetSettingsForUser(sender).EnsureTabExistsForReceiver(sender, message.Receiver);

                    // Send the message to the recipients.
                    foreach (User recipient in message.Receiver.ChatRecipients.Append(sender).Distinct())
                    {
                        // Recipients without a connected client are skipped.
                        if (recipient != null && recipient.Client != null)
                        {
                            // float.MaxValue acts as a marker that skips the distance check
                            // entirely.
                            if (range == float.MaxValue)
                            {
                                chatManager.RPC("DisplayChatMessage", recipient.Client, message.ToBson(recipient.Client));
                            }
                            else
                            {
                                // With range 5, a recipient 6 away is skipped; the sender,
                                // appended to the list at distance 0, always sees their own
                                // message.
                                var d = World.WrappedDistance(sender.Position, recipient.Position);
                                if (d <= range)
                                {
                                    chatManager.RPC("DisplayChatMessage", recipient.Client, message.ToBson(recipient.Client));
                                }
                            }
                        }
                    }
                    // Raised once after delivery, however many recipients were in range.
                    ChatManager.MessageSent.Invoke(message);
                }
                // When the action is refused, nothing is sent but its result is still returned.
                return result;
            }
            return Result.FailLocStr("Empty message");

        }



        /// <summary>
        /// Registers shout and whisper as standalone commands so they work without the RP prefix,
        /// reusing the same subcommand methods.
        /// </summary>
        public class RolePlayChatCommandsExt : IChatCommandHandler
        {
            [ChatCommand("Shout message for distance 50m")]
            public static void Shout(User user, string message = "")
            {
                RolePlayChatCommands.Shout(user, message);
            }

            [ChatCommand("Whisper message for distance 5m")]
            public static void Whisper(User user, string message = "")
            {
                RolePlayChatCommands.Whisper(user, message);
            }


        }

    }
}
