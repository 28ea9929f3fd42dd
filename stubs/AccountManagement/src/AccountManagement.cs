// Stand-in for System.DirectoryServices.AccountManagement (Active Directory), which Mono lacks.
// It holds only the members LoginHelper calls. The signed-in OS user is taken as a domain user;
// the domain's groups and their members come from the environment variable STANDIN_AD_GROUPS,
// written as "Group1:user1,user2;Group2:user3". A group named there exists; a user is a member
// when the user's login name is listed after the colon.
namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Domain
    }

    public class PrincipalContext : IDisposable
    {
        public PrincipalContext(ContextType contextType, string name)
        {
            ContextType = contextType;
            Name = string.IsNullOrEmpty(name) ? Environment.UserDomainName : name;
        }

        public ContextType ContextType { get; }

        public string Name { get; }

        public void Dispose()
        {
        }
    }

    public abstract class Principal : IDisposable
    {
        public ContextType ContextType { get; protected set; }

        public string SamAccountName { get; protected set; }

        public string Name { get; protected set; }

        public bool IsMemberOf(GroupPrincipal group)
        {
            return group.Members.Contains(SamAccountName, StringComparer.OrdinalIgnoreCase);
        }

        public void Dispose()
        {
        }
    }

    public class UserPrincipal : Principal
    {
        public static UserPrincipal Current => new UserPrincipal
        {
            ContextType = ContextType.Domain,
            SamAccountName = Environment.UserName,
            Name = Environment.UserName
        };
    }

    public class GroupPrincipal : Principal
    {
        internal List<string> Members { get; private set; }

        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            var setting = Environment.GetEnvironmentVariable("STANDIN_AD_GROUPS") ?? "";
            foreach (var group in setting.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = group.Split(new[] { ':' }, 2);
                if (parts[0].Trim().Equals(identityValue, StringComparison.OrdinalIgnoreCase))
                {
                    return new GroupPrincipal
                    {
                        ContextType = context.ContextType,
                        SamAccountName = parts[0].Trim(),
                        Name = parts[0].Trim(),
                        Members = (parts.Length > 1 ? parts[1] : "").Split(',').Select(m => m.Trim()).Where(m => m.Length > 0).ToList()
                    };
                }
            }
            return null;
        }
    }
}
