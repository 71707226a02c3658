// Plays the Eco server's part: places the players, runs their typed chat commands through the mod
// and prints what each player was shown.
using Eco.Gameplay.Players;
using Eco.Gameplay.Systems.Messaging.Chat;
using Eco.Gameplay.Systems.Messaging.Chat.Channels;
using Eco.Gameplay.Systems.Messaging.Chat.Commands;
using Eco.Mods.SOLDAFEN.RolePlay;
using Eco.Shared.IoC;
using System.Numerics;
using System.Reflection;

// The chat manager is put into ServiceHolder's static slot before any player is placed or any
// command runs, so the mod finds it when a command sends chat.
ServiceHolder<IChatManager>.Obj = new ChatManager();
var players = ChannelManager.Obj.Get(SpecialChannel.General).ChatRecipients;
foreach (var arg in args)
{
    // Each argument reads "[muted:]name@x,y,z"; for example "muted:Ann@1,0,2" places a muted Ann
    // at (1,0,2), and fewer than three coordinates make the Vector3 constructor throw.
    var place = arg.Replace("muted:", "").Split('@');
    var player = new User { Name = place[0], Position = new Vector3(place[1].Split(',').Select(float.Parse).ToArray()) };
    players.Add(player);
    if (arg.StartsWith("muted:")) { UserManager.Config.UserPermission.MuteList.Add(player); }
}

// Sub-commands are found here too, because ChatSubCommandAttribute derives from
// ChatCommandAttribute and GetCustomAttribute matches derived attributes.
var commands = typeof(RolePlayChatCommands).Assembly.GetTypes()
    .Where(type => typeof(IChatCommandHandler).IsAssignableFrom(type))
    .SelectMany(type => type.GetMethods(BindingFlags.Public | BindingFlags.Static))
    .Where(method => method.GetCustomAttribute<ChatCommandAttribute>() != null).ToList();
// Ignores case, so "/SHOUT" finds Shout; a null name never equals a real word.
bool Is(string name, string word) => string.Equals(name, word, StringComparison.OrdinalIgnoreCase);
ChatSubCommandAttribute Sub(MethodInfo method) => method.GetCustomAttribute<ChatSubCommandAttribute>();

string line;
while ((line = Console.ReadLine()) != null)
{
    // A line reads "Name: /command rest"; "Ann: /shout hi" gives the speaker "Ann" and the text
    // "/shout hi".
    var said = line.Split(':', 2);
    var user = players.Find(player => player.Name == said[0].Trim());
    var words = said[^1].Trim().TrimStart('/').Split(' ', 2);
    var rest = words.Length > 1 ? words[1] : "";
    // Only methods without a sub-command attribute can be picked by the first word.
    var command = commands.Find(method => Sub(method) == null && Is(method.Name, words[0]));
    var subCommands = commands.Where(method => command != null && Is(Sub(method)?.Parent, command.Name)).ToList();
    // When the command has sub-commands and more text follows, the next word must name one by
    // method name or shortcut, or the line is rejected; with no further text the parent itself
    // runs.
    if (subCommands.Count > 0 && rest != "")
    {
        words = rest.Split(' ', 2);
        rest = words.Length > 1 ? words[1] : "";
        command = subCommands.Find(method => Is(method.Name, words[0]) || Is(Sub(method).ShortCut, words[0]));
    }
    if (user == null || command == null)
    {
        Console.WriteLine($"No such player or command: {line}");
        continue;
    }

    // Clearing every client first leaves only this command's output to print.
    players.ForEach(player => player.Client.Shown.Clear());
    var parameters = command.GetParameters();
    var values = rest.Split(',', parameters.Length - 1).Select(value => value.Trim()).ToArray();
    command.Invoke(null, parameters.Select((parameter, i) => i == 0 ? user : i > values.Length || values[i - 1] == "" ? parameter.DefaultValue : values[i - 1]).ToArray());
    // Sub-command help is listed only when a parent command was run.
    foreach (var method in Sub(command) == null ? subCommands : new())
    {
        Console.WriteLine($"/{command.Name.ToLower()} {Sub(method).ShortCut} ({method.Name}): {Sub(method).HelpText}");
    }
    foreach (var player in players)
    {
        foreach (var text in player.Client.Shown)
        {
            Console.WriteLine($"{player.Name} sees: {text}");
        }
    }
}
