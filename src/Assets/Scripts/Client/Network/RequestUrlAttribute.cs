/*
 * Lets each RequestType member carry its endpoint path, which ServerRequest appends to its base
 * address.
 */
using System;
using System.Reflection;

namespace Assets.Scripts.Client.Network {
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class RequestUrlAttribute : Attribute {

        public string Url {
            get; set;
        }
    }
    
    public static class RequestTypeExt {
        /// <summary>
        /// Falls back to the member's enum name when the field has no RequestUrlAttribute.
        /// </summary>
        public static string ToUrl(this RequestType type) {
            var attribute = Attribute.GetCustomAttribute(typeof(RequestType).GetField(type.ToString()), typeof(RequestUrlAttribute)) as RequestUrlAttribute;

            if (attribute != null) {
                return attribute.Url;
            }

            return type.ToString();
        }
    }
}
