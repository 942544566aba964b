/*
 * Stores a user name, password and domain, then checks them against the domain through UsrTools
 * when Validate runs.
 */
using System.DirectoryServices.AccountManagement;
using ZALib;

/// <summary>
/// this class validate a domain user account
/// </summary>
public sealed class CredentialValidator
{
    public string domain = string.Empty;
    public StateResultObject validationResult;
    public string userName = string.Empty;
    public string password = string.Empty;

    public CredentialValidator(string userName, string password, string domain)
    {
        this.userName = userName;
        this.password = password;
        this.domain = domain;
    }

    /// <summary>
    /// validationResult stays null until this is called, and each call replaces it with a fresh
    /// check of the current field values.
    /// </summary>
    public void Validate()
    {
        this.validationResult = UsrTools.IsValidDomainUserPassword(this.userName, this.password, this.domain, ContextType.Domain);
    }
}
