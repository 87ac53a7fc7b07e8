// Plays Unity's part: builds in code the objects that each scene's scripts look up and the fields
// they read, as blank placeholders, and wires the buttons as the scene would.
using System;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Creates the objects of the scene with the given name; a name that matches no case creates
    /// nothing and throws nothing, so a misspelt scene comes up empty.
    /// </summary>
    public static void Build(string name)
    {
        switch (name)
        {
            // Each case first adds the scene's script on an object of its own, then fills that
            // script's fields with placeholders and wires its handlers, so the fields are only set
            // after AddComponent has returned.
            case "LoginUP":
                {
                    var page = Script<LoginPage>("LoginPage");
                    page.nameInput = Field("Name");
                    page.passwordInput = Field("Password");
                    page.statusText = Label("Status");
                    // The button is kept in the page's field as well as wired to its handler,
                    // unlike the main menu's buttons, which are only wired.
                    page.connectButton = Button("Connect", "Connect", page.OnClickConnect);
                    break;
                }
            case "Login":
                {
                    var lobby = Script<Lobby>("Lobby");
                    lobby.nameInput = Field("Name");
                    lobby.statusText = Label("Status");
                    lobby.connectButton = Button("Connect", "Connect", lobby.OnClickConnect);
                    break;
                }
            case "BadLogin":
                {
                    var bad = Script<BadLogin>("BadLogin");
                    bad.commentText = Label("Comment");
                    bad.downloadURL = Label("DownloadURL");
                    bad.downloadButton = Button("Download", "Download", bad.onDownloadClick);
                    break;
                }
            case "MainMenu":
                {
                    var menu = Script<MainMenu>("MainMenu");
                    menu.welcomeText = Label("Welcome");
                    menu.highScoreText = Label("HighScore");
                    // These five buttons are stored nowhere; they exist only to call the menu's
                    // handlers when clicked.
                    Button("About", "About", menu.onClickAboutGrist);
                    Button("HowToPlay", "How To Play", menu.onClickHowToPlay);
                    Button("PlayLive", "Play Live", menu.onClickPlayLive);
                    Button("PlayAI", "Play Against AI", menu.onClickPlayAI);
                    Button("Debug", "Debug Game", menu.onClickDebug);
                    break;
                }
            // Both pages get the same build: one AboutPages script whose only control is the
            // button back to the main menu.
            case "AboutGrist":
            case "HowToPlay":
                {
                    var about = Script<AboutPages>("AboutPages");
                    about.goHomeButton = Button("Home", "Main Menu", about.onClickGoHome);
                    break;
                }
            case "LiveWaiting":
                {
                    var room = Script<WaitingRoom>("WaitingRoom");
                    room.attackerWaitingText = Label("AttackersWaiting");
                    room.defenderWaitingText = Label("DefendersWaiting");
                    room.eitherWaitingText = Label("EitherWaiting");
                    room.statusText = Label("Status");
                    room.attackerButton = Button("Attacker", "Play As Attacker", room.onClickPlayAsAttacker);
                    room.defenderButton = Button("Defender", "Play As Defender", room.onClickPlayAsDefender);
                    room.eitherButton = Button("Either", "Either", room.onClickEither);
                    break;
                }
            case "AIWaiting":
                {
                    var room = Script<AIWaitingRoom>("AIWaitingRoom");
                    room.statusText = Label("Status");
                    // Unlike the live waiting room, this room's two buttons are wired but not
                    // stored in the script.
                    Button("Attacker", "Play As Attacker", room.onClickPlayAsAttacker);
                    Button("Defender", "Play As Defender", room.onClickPlayAsDefender);
                    break;
                }
            // Built by the body of the partial method in TrainStation.cs, which also makes the
            // station's camera, avatars, crowd and trains.
            case "Train Station":
                TrainStation();
                break;
        }
    }

    /// <summary>
    /// Declared here and given its body in TrainStation.cs, so the switch above can call it while
    /// the station's building stays in that file.
    /// </summary>
    static partial void TrainStation();

    /// <summary>
    /// Puts a component of type T on a new object with the given name and returns the component,
    /// not the object.
    /// </summary>
    static T Script<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// A Text on an object with a RectTransform; with no parent it sits at the scene's root, and
    /// its text is empty unless one is given.
    /// </summary>
    public static Text Label(string name, string text = "", Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        Text t = go.AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Like Label but for an input field, always at the root, with no parent and no starting text.
    /// </summary>
    static InputField Field(string name) => new GameObject(name, typeof(RectTransform)).AddComponent<InputField>();

    /// <summary>A button with its caption in a Text child; onClick calls the handler the scene wires.</summary>
    public static Button Button(string name, string caption, Action onClick, Transform parent = null)
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent);
        Button b = go.AddComponent<Button>();
        // The caption is a child Label with the button's own name, so the button and its caption
        // share one name.
        Label(name, caption, go.transform);
        // A null handler leaves the button with no listener; the station's choice buttons are made
        // this way, with empty captions too.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }
}
