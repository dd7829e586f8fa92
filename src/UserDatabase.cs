/*
 * Stores local user accounts as one JSON string in PlayerPrefs and checks logins against it,
 * matching usernames case-insensitively. GetUserList and SaveUserList read and write the whole
 * list on every call. New passwords get a random 16-byte salt and a 32-byte PBKDF2-SHA256 hash
 * over 100000 iterations, both stored as Base64. Entries without a salt hold plain text and are
 * re-saved hashed on their first successful login. A fixed admin name is checked before the list
 * and cannot be registered.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

[System.Serializable]
public class UserList // Wrapper for JSON serialization
{
    /// <summary>
    /// JsonUtility cannot serialize a bare List at the top level, so the list is wrapped in this
    /// object.
    /// </summary>
    public List<UserDatabase.User> users = new List<UserDatabase.User>();
}

public static class UserDatabase
{
    private const string ADMIN_USER = "admin";
    private const string ADMIN_PASS = "admin123";
    private const string USERS_KEY = "k53_user_database";
    private const string LOGGED_IN_USER_KEY = "k53_logged_in_user";
    private const int HASH_ITERATIONS = 100000;
    private const int SALT_SIZE = 16;
    private const int HASH_SIZE = 32;

    /// <summary>
    /// The admin pair is tested first; after that, every entry with a matching name is tried, so
    /// the loop does not stop at the first name match.
    /// </summary>
    public static bool ValidateUser(string username, string password)
    {
        if (username.ToLower() == ADMIN_USER && password == ADMIN_PASS)
        {
            return true;
        }

        UserList userList = GetUserList();
        foreach (var user in userList.users)
        {
            if (user.username.ToLower() != username.ToLower()) continue;

            if (string.IsNullOrEmpty(user.salt))
            {
                // Entries saved before hashing keep working and are re-saved hashed on login
                if (user.password == password)
                {
                    SetPassword(user, password);
                    SaveUserList(userList);
                    return true;
                }
            }
            else if (VerifyPassword(user, password))
            {
                return true;
            }
        }
        return false;
    }

    private static byte[] DeriveHash(string password, byte[] salt)
    {
        // A null password is hashed as an empty string.
        using (var kdf = new Rfc2898DeriveBytes(password ?? "", salt, HASH_ITERATIONS, HashAlgorithmName.SHA256))
        {
            return kdf.GetBytes(HASH_SIZE);
        }
    }

    private static void SetPassword(User user, string password)
    {
        byte[] salt = new byte[SALT_SIZE];
        using (var rng = RandomNumberGenerator.Create())
        {
            rng.GetBytes(salt);
        }
        user.salt = Convert.ToBase64String(salt);
        user.password = Convert.ToBase64String(DeriveHash(password, salt));
    }

    private static bool VerifyPassword(User user, string password)
    {
        byte[] salt;
        byte[] expected;
        try
        {
            salt = Convert.FromBase64String(user.salt);
            expected = Convert.FromBase64String(user.password ?? "");
        }
        catch (FormatException)
        {
            // Corrupt Base64 in a stored entry fails the login instead of throwing.
            return false;
        }
        byte[] actual = DeriveHash(password, salt);
        // Starts nonzero when the lengths differ, then ORs in every byte difference, so the loop
        // always runs the full length instead of stopping at the first mismatch.
        int diff = actual.Length ^ expected.Length;
        for (int i = 0; i < actual.Length && i < expected.Length; i++)
        {
            diff |= actual[i] ^ expected[i];
        }
        return diff == 0;
    }

    public static bool AddUser(string username, string password)
    {
        if (IsUsernameTaken(username))
        {
            return false;
        }

        UserList userList = GetUserList();
        User newUser = new User { username = username };
        SetPassword(newUser, password);
        userList.users.Add(newUser);
        SaveUserList(userList);
        return true;
    }

    public static bool IsUsernameTaken(string username)
    {
        // The admin name counts as taken in any letter case, so AddUser cannot store an entry such
        // as Admin.
        if (username.ToLower() == ADMIN_USER) return true;

        UserList userList = GetUserList();
        foreach (var user in userList.users)
        {
            if (user.username.ToLower() == username.ToLower())
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsAdmin(string username)
    {
        return username.ToLower() == ADMIN_USER;
    }

    public static void SetLoggedInUser(string username)
    {
        PlayerPrefs.SetString(LOGGED_IN_USER_KEY, username);
        PlayerPrefs.Save();
    }

    public static string GetLoggedInUser()
    {
        // Returns an empty string when nobody is logged in.
        return PlayerPrefs.GetString(LOGGED_IN_USER_KEY, "");
    }

    public static void Logout()
    {
        PlayerPrefs.DeleteKey(LOGGED_IN_USER_KEY);
        PlayerPrefs.Save();
    }

    private static UserList GetUserList()
    {
        // With nothing saved, "{}" gives an empty list; the null check covers FromJson returning
        // null.
        string jsonData = PlayerPrefs.GetString(USERS_KEY, "{}");
        UserList userList = JsonUtility.FromJson<UserList>(jsonData);
        
        // If userList is null, it means there's no saved list, so return a new one.
        if (userList == null)
        {
            userList = new UserList();
        }
        return userList;
    }

    private static void SaveUserList(UserList userList)
    {
        string jsonData = JsonUtility.ToJson(userList);
        PlayerPrefs.SetString(USERS_KEY, jsonData);
        PlayerPrefs.Save();
    }

    [System.Serializable]
    public class User
    {
        public string username;
        public string password;
        public string salt;
    }
}
