using System;
using System.Collections.Generic;
using System.Data;

namespace SYMETRO.Entities
{
    /// <summary>One of the school's own e-mail domains, such as "@school.org".</summary>
    public class EmailDomain
    {
        internal EmailDomain(string domainName)
        {
            DomainName = domainName;
        }

        public string DomainName { get; private set; }

        /// <summary>The domains of the sign-in's domain table (column domain_name), keyed by the domain lower-cased.</summary>
        internal static Dictionary<string, EmailDomain> Load(DataTable rows)
        {
            Dictionary<string, EmailDomain> domains = new Dictionary<string, EmailDomain>();
            if (rows != null)
            {
                foreach (DataRow row in rows.Rows)
                {
                    EmailDomain domain = new EmailDomain(Convert.ToString(row["domain_name"]).Trim());
                    domains[domain.DomainName.ToLower()] = domain;
                }
            }
            return domains;
        }
    }
}
