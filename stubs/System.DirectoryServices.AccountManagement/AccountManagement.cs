// Stand-in for the Windows/AD account store (System.DirectoryServices.AccountManagement), keeping accounts in memory for the life of the process.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine = 0, Domain = 1 }

    public enum IdentityType { SamAccountName = 0 }

    public class PrincipalContext : IDisposable
    {
        // One list of saved principals per store; key = context type + host/domain name.
        static readonly Dictionary<string, List<Principal>> Stores = new Dictionary<string, List<Principal>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly object Gate = new object();
        internal readonly List<Principal> Store;

        public PrincipalContext(ContextType contextType) : this(contextType, null) { }

        public PrincipalContext(ContextType contextType, string name)
        {
            string key = contextType + "|" + (string.IsNullOrEmpty(name) ? Environment.MachineName : name);
            lock (Gate)
            {
                if (!Stores.TryGetValue(key, out Store))
                    Stores[key] = Store = new List<Principal>();
            }
        }

        // True only when this store has a saved user of that name whose password is exactly this one.
        public bool ValidateCredentials(string userName, string password)
        {
            lock (Gate)
                return Store.OfType<UserPrincipal>().Any(u => u.Matches(userName) && u.Password != null && u.Password == password);
        }

        internal Principal FindByName(string name)
        {
            lock (Gate)
                return Store.FirstOrDefault(p => p.Matches(name));
        }

        public void Dispose() { }
    }

    public abstract class Principal : IDisposable
    {
        string sam;

        internal Principal(PrincipalContext context) { Context = context; }

        internal PrincipalContext Context { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DisplayName { get; set; }
        public string UserPrincipalName { get; set; }

        // Unset (or empty), the account name is the Name, as on a machine store.
        public string SamAccountName
        {
            get { return string.IsNullOrEmpty(sam) ? Name : sam; }
            set { sam = value; }
        }

        // A principal is found by either its Name or its SamAccountName, ignoring case.
        internal bool Matches(string name)
        {
            return !string.IsNullOrEmpty(name) &&
                (string.Equals(Name, name, StringComparison.OrdinalIgnoreCase) ||
                 string.Equals(SamAccountName, name, StringComparison.OrdinalIgnoreCase));
        }

        // Adds this principal to its context's store, or keeps it there when already saved.
        // A name already held by another principal of the store (user or group) is refused.
        public void Save()
        {
            lock (PrincipalContext.Gate)
            {
                List<Principal> store = Context.Store;
                if (store.Any(p => p != this && (p.Matches(Name) || p.Matches(SamAccountName))))
                    throw new InvalidOperationException("The principal already exists in the store: " + Name);
                if (!store.Contains(this))
                    store.Add(this);
            }
        }

        // There is no directory object behind an in-memory principal, so this returns null.
        // MainLib casts it to DirectoryEntry and, finding null, falls back to the property
        // list from MakeValidPrincipalProperties (IsValidPrincipalProperties).
        public object GetUnderlyingObject() { return null; }

        public virtual void Dispose() { }
    }

    public class AuthenticablePrincipal : Principal
    {
        internal AuthenticablePrincipal(PrincipalContext context) : base(context) { }

        internal string Password;

        public DateTime? AccountExpirationDate { get; set; }
        public bool DelegationPermitted { get; set; }
        public bool? Enabled { get; set; }
        public string HomeDirectory { get; set; }
        public string HomeDrive { get; set; }
        public bool PasswordNeverExpires { get; set; }
        public bool PasswordNotRequired { get; set; }
        public byte[] PermittedLogonTimes { get; set; }
        public PrincipalValueCollection<string> PermittedWorkstations { get; } = new PrincipalValueCollection<string>();
        public string ScriptPath { get; set; }
        public bool SmartcardLogonRequired { get; set; }
        public bool UserCannotChangePassword { get; set; }

        // Kept with the principal; a new principal's password reaches the store with Save.
        public void SetPassword(string newPassword) { Password = newPassword; }
    }

    public class UserPrincipal : AuthenticablePrincipal
    {
        public UserPrincipal(PrincipalContext context) : base(context) { }

        public string EmailAddress { get; set; }
        public string EmployeeId { get; set; }
        public string GivenName { get; set; }
        public string MiddleName { get; set; }
        public string Surname { get; set; }
        public string VoiceTelephoneNumber { get; set; }
    }

    public class GroupPrincipal : Principal
    {
        public GroupPrincipal(PrincipalContext context) : base(context) { Members = new PrincipalCollection(); }

        public PrincipalCollection Members { get; }

        // Members of this group; recursive also yields the members of member groups (each once).
        public PrincipalSearchResult<Principal> GetMembers(bool recursive)
        {
            var found = new List<Principal>();
            var pending = new Queue<GroupPrincipal>();
            var seen = new HashSet<GroupPrincipal> { this };
            pending.Enqueue(this);
            lock (PrincipalContext.Gate)
            {
                while (pending.Count > 0)
                {
                    foreach (Principal p in pending.Dequeue().Members.Items)
                    {
                        var g = p as GroupPrincipal;
                        if (recursive && g != null)
                        {
                            if (seen.Add(g)) pending.Enqueue(g);
                        }
                        else if (!found.Contains(p))
                            found.Add(p);
                    }
                }
            }
            return new PrincipalSearchResult<Principal>(found);
        }
    }

    public class PrincipalCollection
    {
        internal readonly List<Principal> Items = new List<Principal>();

        // Records a saved principal of that context as a member; an unknown name or one already
        // a member throws, as the real store does.
        public void Add(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            Principal p = context.FindByName(identityValue);
            if (p == null)
                throw new InvalidOperationException("No principal matching the specified parameters was found: " + identityValue);
            lock (PrincipalContext.Gate)
            {
                if (Items.Contains(p))
                    throw new InvalidOperationException("The principal already occurs in the collection: " + identityValue);
                Items.Add(p);
            }
        }
    }

    public class PrincipalValueCollection<T>
    {
        readonly List<T> items = new List<T>();

        public void Add(T value) { items.Add(value); }
    }

    public class PrincipalSearcher : IDisposable
    {
        public PrincipalSearcher() { }

        public PrincipalSearcher(Principal queryFilter) { QueryFilter = queryFilter; }

        public Principal QueryFilter { get; set; }

        // Saved principals of the filter's context and kind whose Name or SamAccountName matches
        // the filter's Name: null or "*" matches all; a '*' at either end matches any text there.
        public PrincipalSearchResult<Principal> FindAll()
        {
            Principal f = QueryFilter;
            if (f == null)
                throw new InvalidOperationException("The QueryFilter property is not set.");
            lock (PrincipalContext.Gate)
                return new PrincipalSearchResult<Principal>(f.Context.Store
                    .Where(p => p.GetType() == f.GetType() && (Like(p.Name, f.Name) || Like(p.SamAccountName, f.Name)))
                    .ToList());
        }

        public Principal FindOne() { return FindAll().FirstOrDefault(); }

        static bool Like(string value, string pattern)
        {
            if (string.IsNullOrEmpty(pattern) || pattern == "*") return true;
            if (value == null) return false;
            bool head = pattern.StartsWith("*"), tail = pattern.EndsWith("*");
            string core = pattern.Trim('*');
            var cmp = StringComparison.OrdinalIgnoreCase;
            if (head && tail) return value.IndexOf(core, cmp) >= 0;
            if (head) return value.EndsWith(core, cmp);
            if (tail) return value.StartsWith(core, cmp);
            return value.Equals(pattern, cmp);
        }

        public virtual void Dispose() { }
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        readonly List<T> items;

        internal PrincipalSearchResult(List<T> items) { this.items = items; }

        public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose() { }
    }
}
