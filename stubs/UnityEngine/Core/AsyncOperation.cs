// Stands in for the Unity engine's UnityEngine.AsyncOperation (a scene load or an asset request in progress).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool m_isDone;
        private bool m_allowSceneActivation = true;
        internal string m_sceneName;
        internal bool m_additive;

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            get { return m_isDone ? 1f : 0.9f; }
        }

        public bool allowSceneActivation
        {
            get { return m_allowSceneActivation; }
            set { m_allowSceneActivation = value; }
        }

        internal void Finish()
        {
            m_isDone = true;
        }
    }
}
