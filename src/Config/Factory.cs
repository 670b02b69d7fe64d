using System;

namespace Config
{
    /// <summary>
    /// Creates config value handlers by their type.
    /// </summary>
    public static class Factory
    {
        public static object CreateByHandlerType(Type handlerType)
        {
            return Activator.CreateInstance(handlerType, true);
        }
    }
}
