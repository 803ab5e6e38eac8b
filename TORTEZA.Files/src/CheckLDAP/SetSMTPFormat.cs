using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CheckLDAP
{
    /// <summary>Turns a Lotus Notes canonical name (CN=John Smith/OU=Sales/O=Acme) into an SMTP address by an SMTP format and a domain,
    /// or by a name-to-address table from a CSV file; other addresses (SMTP, empty, null) are returned as they are.</summary>
    public class SetSMTPFormat
    {
        // parts of an SMTP format, e.g. "FirstName.LastName", "F.I.LastName", "FirstName_LastName@DomainName"
        private static readonly Regex m_objFormatParts = new Regex(@"First\s*Name|Last\s*Name|Domain(\s*Name)?|F\.?I\.?|L\.?I\.?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Passthrough mode, set by the constructors. When false, checkLDAPAddress returns every
        /// address unchanged.
        /// </summary>
        private bool m_bIsLDAP;
        private string m_strSMTPFormat;
        private string m_strDomainName;
        private Dictionary<string, string> m_objCSVDictionary;

        /// <summary>No conversion: every address is returned as it is.</summary>
        public SetSMTPFormat()
        {
        }

        /// <summary>Conversion by SMTP format (empty: common name with '.' for spaces) and domain.</summary>
        public SetSMTPFormat(string p_strSMTPFormat, string p_strDomainName, bool p_bIsLDAP)
        {
            m_strSMTPFormat = p_strSMTPFormat;
            m_strDomainName = p_strDomainName;
            m_bIsLDAP = p_bIsLDAP;
        }

        /// <summary>Conversion by a table keyed by the Notes name or the common name (case-insensitive).</summary>
        public SetSMTPFormat(Dictionary<string, string> p_objCSVDictionary, bool p_bIsLDAP)
        {
            // Keys are trimmed and compared ignoring case. If two keys are equal after trimming,
            // the later one wins, because the indexer overwrites where Add would throw.
            m_objCSVDictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (p_objCSVDictionary != null)
            {
                foreach (KeyValuePair<string, string> l_objPair in p_objCSVDictionary)
                {
                    m_objCSVDictionary[l_objPair.Key.Trim()] = l_objPair.Value;
                }
            }
            m_bIsLDAP = p_bIsLDAP;
        }

        // to check address with proper format i.e user@domain.com
        public string checkLDAPAddress(string p_strAddress)
        {
            if (!m_bIsLDAP || string.IsNullOrEmpty(p_strAddress))
            {
                return p_strAddress;
            }
            string l_strCommonName = null;
            // Only an upper-case "CN=" is found. The common name runs to the next '/' or to the
            // end, so "CN=John Smith/OU=Sales/O=Acme" gives "John Smith".
            int l_iStart = p_strAddress.IndexOf("CN=");
            if (l_iStart >= 0)
            {
                l_iStart += 3;
                int l_iEnd = p_strAddress.IndexOf('/', l_iStart);
                l_strCommonName = (l_iEnd < 0 ? p_strAddress.Substring(l_iStart) : p_strAddress.Substring(l_iStart, l_iEnd - l_iStart)).Trim();
            }
            string l_strValue;
            if (m_objCSVDictionary != null)
            {
                // The whole address is tried before the common name. A table miss returns the
                // address as it is and never falls back to the SMTP format.
                if (m_objCSVDictionary.TryGetValue(p_strAddress.Trim(), out l_strValue)
                    || (!string.IsNullOrEmpty(l_strCommonName) && m_objCSVDictionary.TryGetValue(l_strCommonName, out l_strValue)))
                {
                    return l_strValue;
                }
                return p_strAddress;
            }
            if (string.IsNullOrEmpty(l_strCommonName))
            {
                return p_strAddress;
            }
            if (string.IsNullOrEmpty(m_strSMTPFormat))
            {
                return l_strCommonName.Replace(' ', '.') + "@" + m_strDomainName;
            }
            // Only the first and last words are used, so "John Paul Smith" with
            // "FirstName.LastName" gives "John.Smith@" plus the domain.
            string[] l_arrNames = l_strCommonName.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (l_arrNames.Length == 1)
            {
                return l_arrNames[0] + "@" + m_strDomainName;
            }
            string l_strFirst = l_arrNames[0];
            string l_strLast = l_arrNames[l_arrNames.Length - 1];
            // With "F.I.LastName", "F.I." becomes the first initial, so "John Smith" gives
            // "JSmith".
            string l_strResult = m_objFormatParts.Replace(m_strSMTPFormat, p_objMatch =>
            {
                string l_strPart = p_objMatch.Value.ToUpperInvariant();
                if (l_strPart.StartsWith("FIRST"))
                {
                    return l_strFirst;
                }
                if (l_strPart.StartsWith("LAST"))
                {
                    return l_strLast;
                }
                if (l_strPart.StartsWith("DOMAIN"))
                {
                    return m_strDomainName;
                }
                // These checks must follow the FIRST check, because "FIRSTNAME" also starts with
                // F. Any match left over here is the last initial.
                if (l_strPart.StartsWith("F"))
                {
                    return l_strFirst.Substring(0, 1);
                }
                return l_strLast.Substring(0, 1);
            }).Replace(" ", "");
            int l_iAt = l_strResult.IndexOf('@');
            // Leading and trailing '.', '_' and '-' are stripped from the local part. Text after
            // an '@' in the result is used as the domain; without an '@', m_strDomainName is
            // appended.
            string l_strLocal = (l_iAt < 0 ? l_strResult : l_strResult.Substring(0, l_iAt)).Trim('.', '_', '-');
            return l_strLocal + "@" + (l_iAt < 0 ? m_strDomainName : l_strResult.Substring(l_iAt + 1));
        }
    }
}
