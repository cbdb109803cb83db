/*
 * Gathers a snapshot of game, player and device details for a support email and renders it as
 * labeled text. GetSupportData fills the snapshot from its arguments, the current UTC time,
 * Unity's Application and SystemInfo, and GameSettings. ToString then prints one line per field.
 * ExtraData starts out empty for callers to fill in.
 */
using System;
using System.Text;
using UnityEngine;

public class SupportData
{
    public DateTime UTCTime;
    public string GameName;
    public string GameVersion;
    public bool IsFacebookBuild;
    public string PlayerName;
    public string ParseID;
    public string LoginType;
    public DeviceType DeviceType;
    public string DeviceModel;
    public string OS;
    public string EmailSubject;
    public string ExtraData;

    public static SupportData GetSupportData(string gamePlatform, bool isFacebookBuild, string playerFullName, string playerDatabaseID, string loginType, string subject)
    {
        SupportData data = new SupportData();
        data.UTCTime = DateTime.UtcNow;
        data.GameName = gamePlatform;
        data.GameVersion = Application.version;
        data.IsFacebookBuild = isFacebookBuild;
        data.PlayerName = playerFullName;
        data.ParseID = playerDatabaseID;
        data.LoginType = loginType;
        data.DeviceType = SystemInfo.deviceType;
        data.DeviceModel = SystemInfo.deviceModel;
        data.OS = SystemInfo.operatingSystem;
        data.ExtraData = string.Empty;
        // The base subject is one of two fixed strings, chosen by a build flag in GameSettings.
        if (GameSettings.Instance.IsAmazonBuild)
        {
            data.EmailSubject = "Pelverio Android Amazon";
        }
        else
        {
            data.EmailSubject = "Pelverio Android";
        }
        // A non-empty subject is appended after " - ", so a subject of "Crash" gives the base
        // followed by " - Crash"; a null or empty subject leaves the base alone.
        if (!string.IsNullOrEmpty(subject))
        {
            data.EmailSubject += " - " + subject;
        }
        return data;
    }

    public override string ToString()
    {
        StringBuilder result = new StringBuilder();
        // Each field is printed on its own labeled line in a fixed order, after a constant
        // location line.
        result.AppendLine("Location: in-game");
        result.AppendLine("UTC Time: " + UTCTime.ToString());
        result.AppendLine("Game Name: " + GameName);
        result.AppendLine("Game Version: " + GameVersion);
        result.AppendLine("Is Facebook Build: " + IsFacebookBuild);
        result.AppendLine("Player Name: " + PlayerName);
        result.AppendLine("Parse ID: " + ParseID);
        result.AppendLine("Login Type: " + LoginType);
        result.AppendLine("Device Type: " + DeviceType.ToString());
        result.AppendLine("Device Model: " + DeviceModel);
        result.AppendLine("OS: " + OS);
        // The subject is wrapped in ~*~ markers on both sides.
        result.AppendLine("Email Subject: ~*~" + EmailSubject + "~*~");
        result.AppendLine("Extra Data: " + ExtraData);
        return result.ToString();
    }
}
