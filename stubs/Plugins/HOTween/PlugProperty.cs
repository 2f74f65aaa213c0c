// Part of the HOTween stand-in: writes a tween's end value to the target's field or property, public or not.
using System;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween.Plugins
{
    public static class PlugProperty
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Set(object target, string name, object endValue, bool isRelative)
        {
            Type type = target.GetType();
            PropertyInfo prop = type.GetProperty(name, Flags);
            FieldInfo field = prop == null ? type.GetField(name, Flags) : null;
            if (prop == null && field == null)
            {
                Debug.LogWarning("HOTween: " + type.Name + " has no property or field " + name);
                return;
            }
            Type valueType = prop != null ? prop.PropertyType : field.FieldType;
            object value = endValue is IConvertible && valueType.IsPrimitive ? Convert.ChangeType(endValue, valueType) : endValue;
            if (isRelative) value = Add(prop != null ? prop.GetValue(target, null) : field.GetValue(target), value);
            if (prop != null) prop.SetValue(target, value, null);
            else field.SetValue(target, value);
        }

        // A relative tween ends at its start plus the value given.
        static object Add(object start, object by)
        {
            if (start is float) return (float)start + (float)by;
            MethodInfo add = start.GetType().GetMethod("op_Addition", new[] { start.GetType(), start.GetType() });
            return add.Invoke(null, new[] { start, by });
        }
    }
}
