// Stand-in for IIS's configuration API (Microsoft.Web.Administration) that works on an applicationHost.config XML file.
using System;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public enum ManagedPipelineMode
    {
        Integrated = 0,
        Classic = 1
    }

    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4
    }

    // <add name=".." managedRuntimeVersion=".." managedPipelineMode=".." enable32BitAppOnWin64=".."> under <applicationPools>.
    public sealed class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(XmlElement element) : base(element) { }

        public string Name => (string)this["name"];

        public bool Enable32BitAppOnWin64
        {
            set => this["enable32BitAppOnWin64"] = value;
        }

        public ManagedPipelineMode ManagedPipelineMode
        {
            set => this["managedPipelineMode"] = value;
        }

        public string ManagedRuntimeVersion
        {
            set => this["managedRuntimeVersion"] = value;
        }

        // The pool's <processModel> child (created when missing).
        public ApplicationPoolProcessModel ProcessModel => new ApplicationPoolProcessModel(GetChildElement("processModel").Element);
    }

    // The <applicationPools> element.
    public sealed class ApplicationPoolCollection : ConfigurationElementCollectionBase<ApplicationPool>
    {
        internal ApplicationPoolCollection(XmlElement element) : base(element) { }

        internal override ApplicationPool Wrap(XmlElement element) => new ApplicationPool(element);

        // null when no pool has that name.
        public new ApplicationPool this[string name] => Find("name", name);
    }

    // <processModel identityType=".." userName=".." password="..">.
    public sealed class ApplicationPoolProcessModel : ConfigurationElement
    {
        internal ApplicationPoolProcessModel(XmlElement element) : base(element) { }

        // Read by enum name; an absent attribute means ApplicationPoolIdentity, IIS's default.
        public ProcessModelIdentityType IdentityType
        {
            get
            {
                string text = (string)this["identityType"];
                return text.Length == 0
                    ? ProcessModelIdentityType.ApplicationPoolIdentity
                    : (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), text, true);
            }
            set => this["identityType"] = value;
        }

        public string UserName
        {
            get => (string)this["userName"];
            set => this["userName"] = value;
        }

        public string Password
        {
            set => this["password"] = value;
        }
    }
}
