// Stand-in for Odin Inspector (Sirenix.OdinInspector): the inspector attributes as markers, and the Odin-serialized base classes.
using System;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.Method)] public sealed class ButtonAttribute : Attribute { public ButtonAttribute() { } public ButtonAttribute(string name) { } }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class TitleAttribute : Attribute { public TitleAttribute(string title) { } }
    [AttributeUsage(AttributeTargets.All)] public sealed class ReadOnlyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)] public sealed class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition, object optionalValue) { } }

    // Odin serializes [OdinSerialize] members (dictionaries, interfaces, properties) of these besides Unity's own fields.
    public abstract class SerializedMonoBehaviour : UnityEngine.MonoBehaviour { }
    public abstract class SerializedScriptableObject : UnityEngine.ScriptableObject { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class OdinSerializeAttribute : Attribute { }
}
