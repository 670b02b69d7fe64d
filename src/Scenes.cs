/// <summary>
/// The game's scenes; each name is also the scene name loaded. Unknown (0) is the state before
/// the first scene is loaded.
/// </summary>
public enum Scenes
{
    Unknown = 0,
    Main,
    Map,
    Game,
    CheatSheet,
    Preloader,
}
