/// <summary>
/// Keeps the signed-in user's id, session key, social login type and token, last app version, a
/// rate-app counter and a starter-pack flag in ObscuredPrefs through static properties. No instance
/// state exists, so every read and write goes straight to storage under a fixed key. Each getter
/// falls back to a default (0, empty string or false) when its key was never stored.
/// </summary>
public class User {
    /// <summary>
    /// The constructor does nothing, since all the state lives in ObscuredPrefs rather than in the
    /// object.
    /// </summary>
    public User() {
        
    }
    // id
    public static int Id {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("user_id", value);

        }
        get {
            // Returns 0 when "user_id" is absent, so a stored 0 and no stored id look the same to
            // callers.
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("user_id", 0);
        }
    }
    // session_key
    public static string SessionKey {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("user_session_key", value);

        }
        get {
            // An empty string means no session key has been stored.
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("user_session_key", string.Empty);
        }
    }
    // social_type
    public static string SocialType {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("user_social_type", value);

        }
        get {
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("user_social_type", string.Empty);
        }
    }
    // social token
    public static string SocialToken {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("user_social_token", value);

        }
        get {
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("user_social_token", string.Empty);
        }
    }
    // last app version
    public static string LastAppVersion {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("last_app_version", value);
        }
        get {
            // Returns an empty string until a version has been written, which lets callers tell a
            // first run from an upgrade.
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("last_app_version", string.Empty);
        }
    }
    // rate app
    public static int RateApp {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("rate_app", value);
        }
        get {
            // Defaults to 0 when "rate_app" was never set.
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("rate_app", 0);
        }
    }
    public static bool IsCollectStarterPack {
        set {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetBool("is_collect_starter_pack", value);
        }
        get {
            // Reads false until SetBool stores true under "is_collect_starter_pack".
            return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetBool("is_collect_starter_pack", false);
        }
    }
}
