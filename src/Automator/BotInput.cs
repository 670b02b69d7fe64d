using UnityEngine;

namespace Automator
{
    /// <summary>
    /// The bot's pointer: the world point it last tapped. While the bot plays, code that follows
    /// the pointer (Storage's hover check) reads it instead of the mouse.
    /// </summary>
    public class BotInput
    {
        private static BotInput s_instance;

        private Vector3 m_mousePosition;

        public static BotInput Instance
        {
            get { return s_instance ?? (s_instance = new BotInput()); }
        }

        public Vector3 MousePosition
        {
            get { return m_mousePosition; }
            set { m_mousePosition = value; }
        }
    }
}
