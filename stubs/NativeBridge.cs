// Stand-in for the phone's mail composer and share sheet, which can't be had here: prints what would be sent.
using System;

public static class NativeBridge
{
    public static void SendEmail(string to, string subject, string body)
    {
        Console.WriteLine($"mail to {to}, subject \"{subject}\", body \"{body}\"");
    }

    public static void ShareText(string text)
    {
        Console.WriteLine("share: " + text);
    }
}
