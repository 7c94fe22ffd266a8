/*
 * Creates objects from a type name given as text. One overload calls a constructor that takes a
 * single data argument, then sets public float fields from a "name=value" list. The other overload
 * uses the parameterless constructor. An unknown type name yields default(T) instead of an
 * instance.
 */
using System;
using System.Linq;

namespace GameCore.Tools
{
    public static class ReflectionUtil
    {
        public static T Instantiate<T>(string typeName, object data, string parameters)
        {
            // Type.GetType needs an assembly-qualified name unless the type is in the calling
            // assembly or mscorlib.
            var type = Type.GetType(typeName);

            if (type == null)
            {
                return default(T);
            }

            var instance = (T)Activator.CreateInstance(type, new[] {data});
            // E.g. "speed=1.5,range=3" sets speed to 1.5 and range to 3; empty entries from
            // doubled or trailing commas are dropped.
            var parameterList = parameters.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();

            parameterList.ForEach(delegate(string parameter)
            {
                var tokens = parameter.Split('=');
                // Only public fields are found; unknown names are skipped without error.
                var field = type.GetField(tokens[0]);

                if (field == null)
                {
                    return;
                }

                // Each entry needs an "=" and a float field, and values are parsed with a dot as
                // decimal separator whatever the device culture.
                field.SetValue(instance, float.Parse(tokens[1], System.Globalization.CultureInfo.InvariantCulture));
            });

            return instance;
        }

        public static T Instantiate<T>(string typeName)
        {
            var type = Type.GetType(typeName);

            if (type == null)
            {
                return default(T);
            }

            return (T)Activator.CreateInstance(type);
        }
    }
}
