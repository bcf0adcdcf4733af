/*
 * Builds random strings of lowercase letters and digits, picking each character separately from
 * one shared System.Random.
 */
using System;
using System.Linq;

public static class ID
{
    private const string CHARS = "abcdefghijklmnopqrstuvwxyz0123456789";

    private static Random random = new Random();

    /// <summary>
    /// Repeats the character set once per requested character and picks a random index from each
    /// copy, so a length of 0 yields an empty string.
    /// </summary>
    public static string GenerateAlphanumeric(int length = 16)
    {
        // Randomly builds an alphanumeric string a given length
        return new string(Enumerable.Repeat(CHARS, length)
            .Select(s => s[random.Next(s.Length)]).ToArray());
    }
}
