/*
 * Mutable proxy settings record with value equality. Two profiles are equal when every one of
 * their ten properties matches, and the hash code combines the same ten properties so equal
 * profiles hash alike. A copy constructor duplicates all fields, and ToString renders the settings
 * while masking any non-empty password.
 */
using System;
using System.Collections.Generic;
using ZenvoTro.Core.Business;
using ZenvoTro.Core.Configuration;

namespace ZenvoTro.Core.Communication
{
    /// <summary>
    /// Stores proxy settings.
    /// </summary>
    public class ProxyProfile : IEquatable<ProxyProfile>
    {
        public ProxyProfile()
        {
        }

        /// <summary>
        /// Copies all ten properties, so the new profile compares equal to the source until either
        /// one is changed.
        /// </summary>
        public ProxyProfile(ProxyProfile profile)
        {
            Guid = profile.Guid;
            Name = profile?.Name;
            IsServerProxy = profile.IsServerProxy;
            Script = profile.Script;
            HostName = profile.HostName;
            Port = profile.Port;
            AuthenticationType = profile.AuthenticationType;
            UserName = profile.UserName;
            Password = profile.Password;
            Domain = profile.Domain;
        }

        public Guid Guid { get; set; }

        public string Name { get; set; }

        public bool IsServerProxy { get; set; }

        public string Script { get; set; }

        public string HostName { get; set; }

        public int Port { get; set; }

        public AuthenticationType AuthenticationType { get; set; }

        public string UserName { get; set; }

        /// <summary>
        /// ProtectAttribute marks this property to be protected by encryption; the plain value
        /// still takes part in Equals, GetHashCode and the masked ToString.
        /// </summary>
        [Protect]
        public string Password { get; set; }

        public string Domain { get; set; }

        /// <summary>
        /// Delegates to the object overload, so both Equals paths share one comparison, and a null
        /// argument yields false there.
        /// </summary>
        public bool Equals(ProxyProfile other) => Equals((object) other);

        public override bool Equals(object obj)
        {
            // The as cast yields null for any object that is not a ProxyProfile, which makes the
            // result false. Strings are compared with ==, so the comparison is ordinal and
            // case-sensitive, and two null strings count as equal.
            var other = obj as ProxyProfile;
            return other != null &&
                Guid.Equals(other.Guid) &&
                Name == other.Name &&
                IsServerProxy == other.IsServerProxy &&
                Script == other.Script &&
                HostName == other.HostName &&
                Port == other.Port &&
                AuthenticationType == other.AuthenticationType &&
                UserName == other.UserName &&
                Password == other.Password &&
                Domain == other.Domain;
        }

        /// <summary>
        /// Folds each property's hash into a running value over the same properties Equals
        /// compares. A property added to Equals must be added here too, or equal objects could hash
        /// differently. Strings go through EqualityComparer so that a null value hashes without
        /// throwing.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1007906545;
            hashCode = hashCode * -1521134295 + Guid.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Name);
            hashCode = hashCode * -1521134295 + IsServerProxy.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Script);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(HostName);
            hashCode = hashCode * -1521134295 + Port.GetHashCode();
            hashCode = hashCode * -1521134295 + AuthenticationType.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(UserName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Password);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Domain);
            return hashCode;
        }

        public override string ToString()
        {
            // Script is left out of this text. The password shows as eight asterisks when it has
            // any content, and a null or empty one is printed as it is, which leaves it blank.
            return string.Format("Proxy settings: 'Guid={0};ProxyName={1};IsServerProxy={2};Proxy Addresse={3};Proxy Port={4};AuthenticationType={5};UserName={6};UserPassword={7};Domain={8}'",
                Guid, Name, IsServerProxy, HostName, Port, AuthenticationType, UserName, string.IsNullOrEmpty(Password) ? Password : "********", Domain);
        }
    }
}
