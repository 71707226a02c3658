/*
 * Calls the RolePlay chat commands directly and checks each user's Client.Shown list, which the
 * stub server fills with every text that reached that player. Each test first places users along
 * the x axis of the General channel, then asserts who saw what, covering range limits, empty or
 * missing arguments, the random Try outcome, out-of-character chat and the mute list.
 */
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Mods.SOLDAFEN.RolePlay;
using Eco.Shared.IoC;
using System.Numerics;
using Xunit;

public class RolePlayChatCommandsTests
{
    /// <summary>
    /// The chat manager and General channel are static, so each call replaces the manager and
    /// empties the recipients before adding users named "P" plus their distance, such as "P15".
    /// </summary>
    static User[] Place(params float[] distances)
    {
        ServiceHolder<IChatManager>.Obj = new ChatManager();
        var channel = ChannelManager.Obj.Get(SpecialChannel.General);
        channel.ChatRecipients.Clear();
        channel.ChatRecipients.AddRange(distances.Select(x => new User { Name = "P" + x, Position = new Vector3(x, 0, 0) }));
        return channel.ChatRecipients.ToArray();
    }

    [Theory]
    [InlineData(typeof(RolePlayChatCommands), "Shout", 50, "P0 Shout: hi")]
    [InlineData(typeof(RolePlayChatCommands.RolePlayChatCommandsExt), "Shout", 50, "P0 Shout: hi")]
    [InlineData(typeof(RolePlayChatCommands), "Whisper", 5, "P0 Whisper: hi")]
    [InlineData(typeof(RolePlayChatCommands.RolePlayChatCommandsExt), "Whisper", 5, "P0 Whisper: hi")]
    [InlineData(typeof(RolePlayChatCommands), "Me", 15, "IC: P0 hi")]
    [InlineData(typeof(RolePlayChatCommands), "Do", 15, "IC: hi")]
    public void CommandReachesItsRangeOnlyAndNotWhenEmpty(Type type, string command, float range, string expected)
    {
        // One user stands exactly at the range and one just 0.5 beyond it, and the first call with
        // empty text must show nothing to anyone, not even the speaker.
        var users = Place(0, range, range + 0.5f);
        type.GetMethod(command).Invoke(null, new object[] { users[0], "" });
        type.GetMethod(command).Invoke(null, new object[] { users[0], "hi" });
        Assert.Equal(new[] { expected }, users[0].Client.Shown);
        Assert.Equal(new[] { expected }, users[1].Client.Shown);
        Assert.Empty(users[2].Client.Shown);
    }

    [Fact]
    public void ToDoNeedsActionAndDescription()
    {
        var users = Place(0, 15);
        RolePlayChatCommands.ToDo(users[0]);
        RolePlayChatCommands.ToDo(users[0], "opens the door", "it is locked");
        RolePlayChatCommands.ToDo(users[0], "opens the door");
        // The one-argument call reaches only the speaker, as an error after the earlier broadcast.
        Assert.Equal(new[] { "IC: P0 opens the door * it is locked", "You should enter two arguments (action, description) for this command" }, users[0].Client.Shown);
        Assert.Equal(new[] { "IC: P0 opens the door * it is locked" }, users[1].Client.Shown);
    }

    [Fact]
    public void TryEndsInSuccessOrFail()
    {
        var users = Place(0, 15);
        RolePlayChatCommands.Try(users[0], "to jump");
        RolePlayChatCommands.Try(users[0]);
        // Either outcome is accepted because Try decides by a coin toss.
        Assert.Matches(@"^IC: P0 try to jump \[ <color=#(42DA2D>Success|FD0404>Fail)</color> \]$", users[1].Client.Shown[0]);
        // Without an argument Try falls back to the action "win in lottery".
        Assert.StartsWith("IC: P0 try win in lottery [ <color=#", users[1].Client.Shown[1]);
    }

    [Fact]
    public void OocReachesEveryone()
    {
        // A listener 100000 units away still gets out-of-character chat.
        var users = Place(0, 100000);
        RolePlayChatCommands.Ooc(users[0]);
        RolePlayChatCommands.Ooc(users[0], "brb");
        Assert.Equal(new[] { "P0 OOC: brb" }, users[1].Client.Shown);
    }

    [Fact]
    public void MutedSpeakerIsRefused()
    {
        var users = Place(0, 1);
        // Place makes new User objects, so this mute holds only for this test's speaker.
        UserManager.Config.UserPermission.MuteList.Add(users[0]);
        RolePlayChatCommands.Ooc(users[0], "hi");
        Assert.Equal(new[] { "You are currently in the mute list and not allowed to use chat." }, users[0].Client.Shown);
        Assert.Empty(users[1].Client.Shown);
    }
}
