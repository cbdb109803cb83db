using System;

/// <summary>
/// One login request and, once it succeeded, the saved last login: LocalStorage keeps it with
/// JsonUtility, which stores the public fields (the login type as its number).
/// </summary>
[Serializable]
public class LoginData
{
    /// <summary>
    /// ThisDeviceOnly is the guest login: an account tied to this device's identifier.
    /// </summary>
    public enum LoginTypes
    {
        Facebook,
        Email,
        ThisDeviceOnly
    }

    public LoginTypes LoginType;

    /// <summary>
    /// E-mail logins only: true to create the account, false to log in to an existing one. Not
    /// saved, so the saved login of a sign-up logs in to that account at the next start.
    /// </summary>
    [NonSerialized]
    public bool IsSignUp;
    public string Email;
    public string Password;
    /// <summary>
    /// The name given at e-mail sign-up, used for the new player's public data.
    /// </summary>
    public string UserName;

    /// <summary>
    /// Set by LoginMaster.Login: the new login takes over the data of the Facebook user logged in
    /// before it.
    /// </summary>
    public bool linkCurentParseUser;

    public LoginData()
    {
    }
}
