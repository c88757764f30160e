/*
 * Declares shared enums and small types: platform IDs, animation and state-machine states, control
 * methods, tile properties, network flags, an integer point struct and a parameterless
 * thread-start delegate.
 */
namespace Snippets
{
    public enum GamePlatformEnum : int
    {
        WindowsPhone = 0,
        Windows = 1,
        WindowsRT = 2,
        IPhone = 3,
        Android = 4,
        PSM = 5
    }

    public delegate void KThreadStart();
}
namespace TordeNo
{
    /// <summary>
    /// BOMB_ names reuse the values 0 to 3, so the same number reads as a different state when the
    /// object is a bomb; Kick and disappear also share 8.
    /// </summary>
    internal enum Anim : int
    {
        Stay = 0,
        Walk = 1,
        jump = 2,
        Fall = 3,
        borde = 4,
        endLevel = 5,
        Fly = 6,
        Transport = 7,
        Kick = 8,
        disappear = 8,
        duckAppear = 9,
        /* 
         * In case of the BOMB:
         */
        BOMB_EXPAND = 0,
        BOMB_EXPLOS1 = 1,
        BOMB_EXPLOS2 = 2,
        BOMB_STAY = 3
    }
    public enum ControlMethod : int
    {
        Accelerometer,
        InScreenControls,
        Keyboard
    }
    /// <summary>
    /// Values are implicit, counting from 0 in declaration order, so inserting a member renumbers
    /// every one after it.
    /// </summary>
    internal enum FSMStatus : int
    {
        FSM_INITIALIZE_LOADING_THREAD,
        FSM_START_MENU,
        FSM_INIT_GAME,
        FSM_GAME_LOADING_REPLAY,
        FSM_FIRST_LOAD,
        FSM_LOAD_CONFIGURATION,
        FSM_SECOND_LOAD,
        FSM_WAIT_END_SECOND_LOAD,
        FSM_THIRD_LOAD,
        FSM_MENU,
        FSM_LOAD_LEVEL,
        FSM_LOAD_LEVEL_WAIT_THREAD,
        FSM_PLAYING
    }
    internal struct Punt2D
    {
        public int x;
        public int y;
    }
    public enum TileProp
    {
        SOLID = 0,
        TRANSPARENCY = 1,
        VERTICAL_PASSAGE = 3,
        LAUNCH_UP = 4,
        LAUNCH_RIGHT = 5,
        LAUNCH_DOWN = 6,
        LAUNCH_LEFT = 7,
        HORIZONTAL_RAT_PASSAGE = 8,
        VERTICAL_RAT_PASSAGE = 9,
        RAT_PASSAGE_UP_LEFT = 10,
        RAT_PASSAGE_UP_RIGHT = 11,
        RAT_PASSAGE_DOWN_LEFT = 12,
        RAT_PASSAGE_DOWN_RIGHT = 13,
        DESTRUCTIBLE = 14,
        DAMAGE_ON_WALK = 15,
        DOOR_GENERATOR = 16,
        DOOR_SWITCH = 17
    }
}
namespace TordeNo.Networking
{
    /// <summary>
    /// Each value is a distinct power of two, so flags can be combined with bitwise OR and tested
    /// with AND.
    /// </summary>
    public enum NetFlags
    {
        IsImportant = 1,
        DownloadFile = 4,
        MinimizeDataSent = 8,
        FirstInLine = 16
    }
}
