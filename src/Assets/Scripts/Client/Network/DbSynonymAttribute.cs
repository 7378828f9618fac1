/*
 * Maps GameEvent members to the strings used to store them, through a DbSynonymAttribute on each
 * enum field. AsGameEvent and AsDbString turn a stored name into a member and a member back into
 * its name, using reflection each time they are called.
 */
using System;
using System.Reflection;

namespace Assets.Scripts.Client.Network {
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DbSynonymAttribute : Attribute {

        public string Name {
            get; set;
        }
    }

    public static class GameEventExt {
        /// <summary>
        /// Scans every public field of GameEvent for one whose attribute Name matches exactly and
        /// case-sensitively; returns null when none matches.
        /// </summary>
        public static GameEvent? AsGameEvent(this string description) {
            var type = typeof(GameEvent);

            foreach (var field in type.GetFields()) {
                var attribute = Attribute.GetCustomAttribute(field, typeof(DbSynonymAttribute)) as DbSynonymAttribute;
                if (attribute != null && attribute.Name == description) {
                    return (GameEvent)field.GetValue(null);
                }
            }

            return null;
        }

        /// <summary>
        /// Uses the attribute Name when present, otherwise the member's own enum name.
        /// </summary>
        public static string AsDbString(this GameEvent evt) {
            var attribute = Attribute.GetCustomAttribute(typeof(GameEvent).GetField(evt.ToString()), typeof(DbSynonymAttribute)) as DbSynonymAttribute;

            if (attribute != null) {
                return attribute.Name;
            }

            return evt.ToString();
        }
    }
}
