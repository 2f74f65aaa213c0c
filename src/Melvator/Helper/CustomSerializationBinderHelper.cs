using System;
using System.Runtime.Serialization;

namespace Melvator.Helper
{
    /// <summary>
    /// Binds a binary-serialized type to this assembly's type of the same full name, whichever
    /// assembly wrote it, so a state saved by the server's build is read back by the client's.
    /// </summary>
    public sealed class CustomSerializationBinderHelper : SerializationBinder
    {
        public static readonly CustomSerializationBinderHelper Instance = new CustomSerializationBinderHelper();

        public override Type BindToType(string assemblyName, string typeName)
        {
            return typeof(CustomSerializationBinderHelper).Assembly.GetType(typeName)
                ?? Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        }
    }
}
