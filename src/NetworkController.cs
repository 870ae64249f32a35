/*
 * Wraps the game server's HTTP API and the VK social SDK behind one persistent component, with one
 * public method per server endpoint. Each endpoint method builds either a GET whose query string
 * carries the API key and usually User.SessionKey, or a POST whose query carries the API key and
 * whose form body carries the session key and the arguments, and then puts its result handling in
 * a closure. The private Request coroutine sends that request, updates IsInternetConnection, logs
 * the reply, raises onInternetConnection and only then runs the closure. The closure either calls
 * fail with the response code and error text, or decodes the JSON body with JsonUtility and hands
 * part of it to success. The two VK methods skip this pipeline and use the VK SDK's own callbacks
 * instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using com.playGenesis.VkUnityPlugin;

/// <summary>
/// Every coroutine here runs on this component, so if its GameObject is disabled or destroyed, any
/// request still waiting stops and its callbacks never run.
/// </summary>
public class NetworkController : SingletonMonoBehaviour<NetworkController>
{
	/// <summary>
	/// Static, so all subscribers in the game share it. Request raises it with the current
	/// IsInternetConnection value after each finished request that was not aborted, and before that
	/// request's own success or fail callback. A 404 or 500 reply still raises it with true,
	/// because only a host-resolution failure sets the flag to false.
	/// </summary>
	public static Action<bool> onInternetConnection;

    #region Clans
    /// <summary>
    /// Posts the new clan's name and description along with the session key. The reply body is
    /// never read, so success only means the server answered without a network or HTTP error
    /// status.
    /// </summary>
    public UnityWebRequest ClansCreate(
        string name,
        string description,
        Action success,
        Action<int, string> fail)
    {
        // WWWForm sends these as fields in the request body. On POST endpoints the session key
        // therefore travels in the body, while the API key stays in the URL query.
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("name", name);
        form.AddField("description", description);

        // apiUrl is joined directly to the endpoint path with no separator, so it must end with a
        // slash. An apiUrl ending in "api" would produce "apiclans/create" here.
        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/create?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        // Runs only after Request has waited for the reply, and it reads the final status from the
        // captured request. isNetworkError covers transport failures, where responseCode is 0, and
        // isHttpError covers 4xx and 5xx replies. So fail receives, for example, (0, "Cannot
        // resolve destination host") or (404, plus the HTTP error text).
        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        // StartCoroutine runs Request right away up to its first yield, so SendWebRequest has
        // already been called before this method returns. The reply arrives on a later frame.
        StartCoroutine(Request(request, action));

        // The caller gets the live request, not a result. Calling Abort on it makes Request end
        // early, and then neither success nor fail is called.
        return request;
    }

    /// <summary>
    /// GET with the session key and clan id in the query. On success the body is parsed as a
    /// ClansBody, and only its data field, a Response.Clan, is passed to success.
    /// </summary>
    public UnityWebRequest ClansGet(
        int clanId,
        Action<Response.Clan> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/get?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&clan_id={clanId}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            // Parsing happens only for replies without an error, so the body of an error reply is
            // never given to JsonUtility.
            var responseBody = JsonUtility.FromJson<Response.ClansBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// start and count go into the query unchanged, with no checks on the client, so zero or
    /// negative values are sent exactly as given. success receives the data wrapper whole, not just
    /// an array.
    /// </summary>
    public UnityWebRequest ClansGetList(
        int start,
        int count,
        Action<Response.ClansListData> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/getList?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&start={start}&count={count}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansListBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Sends color_id as an int form field. success carries no data, so a caller that wants the
    /// updated colors has to request them separately.
    /// </summary>
    public UnityWebRequest ClansOwnerBuyColor(
        int colorId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("color_id", colorId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/buyColor?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// GET that needs only the session key. The parsed ClansColorListBody's data is passed to
    /// success whole.
    /// </summary>
    public UnityWebRequest ClansOwnerGetColorList(
        Action<Response.ClansColorListData> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/getColorList?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansColorListBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Same form shape as ClansOwnerBuyColor, the session key plus color_id; the two methods differ
    /// only in the endpoint path.
    /// </summary>
    public UnityWebRequest ClansOwnerSetColor(
        int colorId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("color_id", colorId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/setColor?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// WWWForm encodes field values itself, so description text with spaces or punctuation needs no
    /// escaping by the caller.
    /// </summary>
    public UnityWebRequest ClansOwnerSetDescription(
        string description,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("description", description);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/setDescription?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the text under the form key "message". The reply body is ignored.
    /// </summary>
    public UnityWebRequest ClansOwnerSetMessage(
        string message,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("message", message);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/setMessage?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// The form holds only the session key and no clan id, so the target clan can only be
    /// identified from that key.
    /// </summary>
    public UnityWebRequest ClansOwnerLevelUp(
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/levelUp?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Same session-key-only form as ClansOwnerLevelUp, posted to the dismiss endpoint.
    /// </summary>
    public UnityWebRequest ClansOwnerDismiss(
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/dismiss?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// The chosen member's id is sent as the int field "user_id".
    /// </summary>
    public UnityWebRequest ClansOwnerChange(
        int userId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("user_id", userId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/change?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// WWWForm fields are strings or ints, so the bool is encoded as 1 for true and 0 for false.
    /// The same number is also written to the Unity log before the request is built.
    /// </summary>
    public UnityWebRequest ClansOwnerSetOpen(
        bool isOpen,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("is_open", isOpen ? 1 : 0);

        Debug.Log((isOpen ? 1 : 0).ToString());

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/setOpen?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// fail defaults to null, so callers may leave it out. An error reply is then only visible in
    /// the log line that Request writes.
    /// </summary>
    public UnityWebRequest ClansMembersGetClan(
        Action<Response.ClansMembersGetClanData> success,
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/getClan?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansMembersGetClanBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Only the data.members array of the parsed ClanMemberListBody reaches success, not the
    /// wrapper around it.
    /// </summary>
    public UnityWebRequest ClansMembersGetList(
        Action<Response.ClanMember[]> success,
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/getList?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClanMemberListBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.members);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// count is a long, and AddField has only string and int overloads, so the value goes in as
    /// text. A count such as 3000000000, which is above int.MaxValue, is sent intact instead of
    /// being narrowed. The value is also logged.
    /// </summary>
    public UnityWebRequest ClansMembersAddRubies(
        long count,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("count", count.ToString());

        Debug.Log(count.ToString());

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/addRubies?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Passes only data.clan_gift_type to success, as a plain int.
    /// </summary>
    public UnityWebRequest ClansMembersGetClanGift(
    Action<int> success,
    Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/getClanGift?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansMembersGetClanGiftBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.clan_gift_type);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// POST carrying only the session key; success receives no data.
    /// </summary>
    public UnityWebRequest ClansMembersGotClanGift(
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/gotClanGift?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Session-key-only POST to the members exit endpoint; the reply is not parsed.
    /// </summary>
    public UnityWebRequest ClansMembersExit(
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/exit?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the id of the member to remove as "user_id", under the owner path.
    /// </summary>
    public UnityWebRequest ClansOwnerMembersKick(
        int userId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("user_id", userId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/members/kick?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Gives success the same ClanMember[] type as ClansMembersGetList, but this array is read from
    /// data.pretenders of a ClansPretendersListBody.
    /// </summary>
    public UnityWebRequest ClansOwnerPretendersGetList(
        Action<Response.ClanMember[]> success,
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/pretenders/getList?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansPretendersListBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.pretenders);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the id of the clan being applied to as "clan_id".
    /// </summary>
    public UnityWebRequest ClansPretendersCreate(
        int clanId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("clan_id", clanId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/pretenders/create?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Takes no clan id, only the session key. The reply is parsed through the same ClansBody as
    /// ClansGet, so success receives a Response.Clan.
    /// </summary>
    public UnityWebRequest ClansPretendersGet(
        Action<Response.Clan> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/pretenders/get?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Session-key-only POST, so the request being cancelled is not named by any id on the client
    /// side.
    /// </summary>
    public UnityWebRequest ClansPretendersCancel(
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/pretenders/cancel?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Owner-side variant: unlike ClansPretendersCancel, it names the applicant to reject through
    /// "user_id".
    /// </summary>
    public UnityWebRequest ClansOwnerPretendersCancel(
        int userId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("user_id", userId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/pretenders/cancel?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the applicant's id as "user_id" to the owner accept endpoint; success receives no
    /// data.
    /// </summary>
    public UnityWebRequest ClansOwnerPretendersAccept(
        int userId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("user_id", userId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/pretenders/accept?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }
    #endregion

    /// <summary>
    /// False by default until the first request finishes. Every call to Request overwrites it, so
    /// it reflects only the most recently finished request, whichever endpoint that was.
    /// </summary>
    public bool IsInternetConnection { get; private set; }

    /// <summary>
    /// The base class's Awake runs before the object is marked persistent.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

		// Keeps this object, and with it every running request coroutine, alive across scene
		// loads; otherwise a scene change would stop pending requests before their callbacks run.
		DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The shared send-and-dispatch step that every HTTP endpoint method goes through. callback is
    /// the closure that decides between success and fail; this coroutine only updates connection
    /// state, logs, and notifies before calling it.
    /// </summary>
    private IEnumerator Request(
        UnityWebRequest request, 
        Action callback)
    {
        // Yielding the async operation suspends the coroutine until the request completes, whether
        // it succeeds or fails.
        yield return request.SendWebRequest();

        // Set to true before the error checks. A request that ends with an error other than the
        // host-resolution one still reports the connection as available.
        IsInternetConnection = true;

        // Есть ошибка
        if (request.isNetworkError || request.isHttpError)
        {
            // Only this exact error text with response code 0 marks the connection as lost. Other
            // transport errors, HTTP error statuses and successful replies all leave the flag
            // true.
            if (request.responseCode == 0 &&
                request.error == "Cannot resolve destination host")
            {
                IsInternetConnection = false;
            }
            else
            if (request.responseCode == 0 &&
                request.error == "Request aborted")
            {
                // An aborted request ends here. It writes no log line, raises no
                // onInternetConnection and runs no callback, though IsInternetConnection has
                // already been set to true above.
                yield break;
            }
        }

        // Split('?')[0] keeps only the part before the query string, so the logged URL shows the
        // endpoint path without its parameters. The response body text is logged in full.
        Debug.LogFormat("Request: {0}\nCode: {1} {2}\nData: {3}", request.url.Split('?')[0], request.responseCode, request.error, request.downloadHandler.text);

        // Raised before callback, so connection listeners see the new state before the endpoint's
        // own success or fail handler runs.
        if (onInternetConnection != null)
            onInternetConnection(IsInternetConnection);

        // A null callback is allowed; the request is still logged and the event still fires.
        if (callback != null)
            callback();
    }

    /// <summary>
    /// The interpolation {1} inserts the constant 1, so every call sends status=1. success receives
    /// the data.events array.
    /// </summary>
    public UnityWebRequest GetEvents(
        Action<Response.Event[]> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/get?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&status={1}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.EventsBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.events);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Unlike GetEvents, this passes data itself, a single Response.Event, and fail may be left
    /// out.
    /// </summary>
    public UnityWebRequest GetCurrentEvent(
        Action<Response.Event> success,
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/getCurrent?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");
		
		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.EventBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the event id as "event_id"; the reply is not read.
    /// </summary>
    public UnityWebRequest JoinEvent(
        int eventId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("event_id", eventId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/join?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Both ints are sent as separate form fields. score is the first parameter and eventId the
    /// second, while the form lists event_id first; field order in the form does not matter.
    /// </summary>
    public UnityWebRequest SetScoreEvent(
        int score,
        int eventId,
        Action success,
        Action<int, string> fail = null)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("event_id", eventId);
        form.AddField("score", score);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/setScore?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// GET with the event id in the query; success receives data.members from a RanksBody.
    /// </summary>
    public UnityWebRequest GetEventRanks(
        int eventId,
        Action<Response.Member[]> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/getRanks?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&event_id={eventId}");

		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.RanksBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data.members);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Takes no event id, only the session key; success receives the data.rewards array.
    /// </summary>
    public UnityWebRequest GetEventRewards(
        Action<Response.Reward[]> success,
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/getRewards?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.RewardsBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data.rewards);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// POST naming the event by "event_id"; success carries nothing back.
    /// </summary>
    public UnityWebRequest GotEventReward(
        int eventId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("event_id", eventId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}events/gotReward?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// GET with the session key only; the data.gifts array of the parsed GiftsBody goes to success.
    /// </summary>
    public UnityWebRequest GetGifts(
        Action<Response.Gift[]> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}gifts/get?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.GiftsBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data.gifts);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the gift id as "gift_id"; success carries no data.
    /// </summary>
    public UnityWebRequest UseGift(
        int giftId,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("gift_id", giftId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}gifts/use?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// lastUpdateTime is an int placed in the query as last_update_time. success receives the whole
    /// MessagesData rather than a single array.
    /// </summary>
    public UnityWebRequest MessagesGetList(
        int lastUpdateTime,
        Action<Response.MessagesData> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}messages/getList?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&last_update_time={lastUpdateTime}");

		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.MessagesBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// The chat type enum is cast to its int value for the "type" field. to_user_id is always sent,
    /// whatever the chat type.
    /// </summary>
    public UnityWebRequest MessagesSend(
        E_ChatType chatType,
        int toUserId,
        string text,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("type", (int)chatType);
        form.AddField("to_user_id", toUserId);
        form.AddField("text", text);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}messages/send?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// The store type enum is sent as its int value, and the price as an int. The recipe string
    /// goes into a field also named "recipe".
    /// </summary>
    public UnityWebRequest SetTransaction(
        E_StoreType storeType,
        string transactionId,
        string productId,
        int price,
        string recipe,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("store_type", (int)storeType);
        form.AddField("transaction_id", transactionId);
        form.AddField("product_id", productId);
        form.AddField("price", price);
        form.AddField("recipe", recipe);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}transactions/set?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    #region Services
    /// <summary>
    /// Carries no session key, so it can run before any user exists; success receives only
    /// data.version.
    /// </summary>
    public UnityWebRequest GetAppVersion(
        Action<string> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}services/getAppVersion?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}");
		
		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.VersionBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data.version);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    public UnityWebRequest GetTime(
        Action<DateTime> success,
        Action<int, string> fail)
    {
        // Like GetAppVersion, this needs only the API key.
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}services/getTime?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			// A reply body that is not valid JSON fails here, before the exact-format parse runs.
			var responseBody = JsonUtility.FromJson<Response.TimeBody>(request.downloadHandler.text);

            DateTime dateTime;
            // The invariant culture reads the Gregorian date on every device.
            // DateTimeStyles.None leaves Kind as Unspecified, so the result carries no time zone.
            if (!DateTime.TryParseExact(responseBody.data.time, "yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                // Code 1 is outside the HTTP status range, and transport errors report 0, so a
                // caller can tell a badly formed time from a network or HTTP failure. The raw time
                // text is included in the message.
                if (fail != null)
                    fail(1, "Error received data:" + responseBody.data.time + ";");

                return;
            }

            if (success != null)
				success(dateTime);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Needs only the API key; success receives data.news as a single string.
    /// </summary>
    public UnityWebRequest GetNews(
        Action<string> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}services/getNews?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.NewsBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.news);
        };

        StartCoroutine(Request(request, action));

        return request;
    }
    #endregion

    #region Clans/Building
    /// <summary>
    /// GET with the session key only; success receives the data.buildings array.
    /// </summary>
    public UnityWebRequest ClansBuildingsGetList(Action<Response.Building[]> success, 
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/buildings/getList?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansBuildingsListBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.buildings);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// The building id goes in the query as building_id; success receives the whole
    /// ClansBuildingsData.
    /// </summary>
    public UnityWebRequest ClansBuildingsGet(int buildingId, 
        Action<Response.ClansBuildingsData> success, 
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/buildings/get?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&building_id={buildingId}");
		
		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ClansBuildingsBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts both ids as int form fields, "siege_id" and "building_id", to the owner siege join
    /// endpoint.
    /// </summary>
    public UnityWebRequest ClansOwnerSiegeJoin(int siegeId, int buildingId, 
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("siege_id", siegeId);
        form.AddField("building_id", buildingId);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/owner/siege/join?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			if (success != null)
				success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }
    #endregion

    #region Clans/Siege
    /// <summary>
    /// fail is optional; success receives data.siege from the parsed SiegeBody.
    /// </summary>
    public UnityWebRequest ClansMembersSiegeGetCurrent(Action<Response.Siege> success, 
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/siege/getCurrent?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.SiegeBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.siege);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Both ids go in the query; success receives the whole SiegeLeaderboardData.
    /// </summary>
    public UnityWebRequest ClansMembersSiegeGetLeaderboard(int siegeId, int buildingId, 
        Action<Response.SiegeLeaderboardData> success, 
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/siege/getLeaderboard?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}&siege_id={siegeId}&building_id={buildingId}");
		
		Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.SiegeLeaderboardBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// damage is a double turned into text with the invariant culture, so the decimal separator
    /// is a point on every device.
    /// </summary>
    public UnityWebRequest ClansMembersSiegeAttack(int siegeId, double damage, 
        Action success, 
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("siege_id", siegeId);
        form.AddField("damage", damage.ToString(System.Globalization.CultureInfo.InvariantCulture));

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/siege/attack?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Session key only; the whole SiegeResultData goes to success.
    /// </summary>
    public UnityWebRequest ClansMembersSiegeGetResult(Action<Response.SiegeResultData> success, 
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/siege/getResult?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.SiegeResultBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the siege id as "siege_id"; the reply is not parsed.
    /// </summary>
    public UnityWebRequest ClansMembersSiegeGotReward(int siege_id,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("siege_id", siege_id);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}clans/members/siege/gotReward?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }
    #endregion

    #region Users
    /// <summary>
    /// Obtains a VK access token rather than calling the game server. It does not go through
    /// Request, so IsInternetConnection and onInternetConnection are untouched, and it returns
    /// nothing the caller could abort.
    /// </summary>
    public void LoginVk(
        Action<string> success,
        Action<int, string> fail)
    {
        Debug.Log("LoginVk");

        // Runs before the token check below, so the check sees the token state after the reset.
        VKToken.ResetToken();

        if (string.IsNullOrEmpty(VkApi.CurrentToken.access_token))
        {
            // Runs before the two handlers are added on each login attempt, so the subscriptions
            // below are the ones in place when Login raises its events.
            VkApi.VkApiInstance.ClearEvents();
            // If LoggedIn fires with an empty token, neither success nor fail is called.
            VkApi.VkApiInstance.LoggedIn += () =>
            {
                if (!string.IsNullOrEmpty(VkApi.CurrentToken.access_token))
                {
                    Debug.Log("LoginVk: token received");

                    if (success != null)
                        success(VkApi.CurrentToken.access_token);
                }
            };
            // error_code arrives as a string and is converted with int.Parse, which throws
            // FormatException if the text is not a whole number.
            VkApi.VkApiInstance.AccessDenied += (sender, e) =>
            {
                Debug.Log(e.error_msg);

                if (fail != null)
                    fail(int.Parse(e.error_code), e.error_msg);
            };
            // Called only after both handlers are attached, so an event raised during Login is not
            // missed.
            VkApi.VkApiInstance.Login();
        }
        else
        {
            // When a token is already present, success is called synchronously within LoginVk,
            // before it returns.
            Debug.Log("LoginVk: token received");

            if (success != null)
                success(VkApi.CurrentToken.access_token);
        }
    }

    /// <summary>
    /// Sends an app invite through the VK API instead of the game server. The id and text are
    /// written directly into the method string passed as the request url.
    /// </summary>
    public void InviteFriendVk(
        long id,
        string text,
        Action success,
        Action<int, string> fail)
    {
        var request = new VKRequest
        { 
            url = $"apps.sendRequest?user_id={id}&text={text}&type=invite&name=friendInvite",
            CallBackFunction = (r) =>
            {
                // A non-null error object is the only failure test here; as in LoginVk, the error
                // code text is parsed with int.Parse.
                if (r.error != null)
                {
                    if (fail != null)
                        fail(int.Parse(r.error.error_code), r.error.error_msg);

                    return;
                }

                Debug.Log("apps.sendRequest: " + r.response);

                if (success != null)
                    success();
            }
        };

        // The result arrives through CallBackFunction, not through Request, so connection state
        // and the request log are not updated.
        VkApi.VkApiInstance.Call(request);
    }

    /// <summary>
    /// Posts an empty form with no session key, since this call is the one that produces a user and
    /// a session key.
    /// </summary>
    public UnityWebRequest CreateUser(
        Action<Response.User> success,
        Action<int, string> fail)
    {
        var form = new WWWForm();

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/create?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var user = JsonUtility.FromJson<Response.UserBody>(request.downloadHandler.text);
            // An HTTP 200 reply is still rejected if the data is absent, user_id is 0 or
            // session_key is empty. For example, a body whose data has user_id 0 ends in fail(1,
            // "Error received data").
            if (user.data == null || user.data.user_id == 0 || string.IsNullOrEmpty(user.data.session_key))
            {
                if (fail != null)
                    fail(1, "Error received data");

                return;
            }

            if (success != null)
                success(user.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Links a social account to the current session's user. The enum is sent as an int and the
    /// token as text; the reply is not read.
    /// </summary>
    public UnityWebRequest AddSocial(
        E_SocialType socialType,
        string socialToken,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("social_type", (int)socialType);
        form.AddField("social_token", socialToken);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/addSocial?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Sends no session key; the social type and token in the query are what identify the user.
    /// </summary>
    public UnityWebRequest GetBySocial(
        E_SocialType socialType,
        string socialToken,
        Action<Response.User> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/getBySocial?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&social_type={(int)socialType}&social_token={socialToken}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var user = JsonUtility.FromJson<Response.UserBody>(request.downloadHandler.text);
            // Same validation as CreateUser, so success is called only with a user that has a
            // nonzero id and a non-empty session key.
            if (user.data == null || user.data.user_id == 0 || string.IsNullOrEmpty(user.data.session_key))
            {
                if (fail != null)
                    fail(1, "Error received data");

                return;
            }

            if (success != null)
                success(user.data);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Same three fields as AddSocial, posted to the setSocialToken endpoint.
    /// </summary>
    public UnityWebRequest SetSocialToken(
        E_SocialType socialType,
        string socialToken,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("social_type", (int)socialType);
        form.AddField("social_token", socialToken);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/setSocialToken?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Posts the stage number as "stage"; fail is optional.
    /// </summary>
    public UnityWebRequest SetHighStage(
        int stage,
        Action success,
        Action<int, string> fail = null)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("stage", stage);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/setHighStage?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }
	
	/// <summary>
	/// The three ints are sent unchanged as cheat_obscured, cheat_injection and cheat_speed.
	/// </summary>
	public UnityWebRequest SetCheatUser(
        int obscured,
        int injection,
        int speed,
        Action success,
        Action<int, string> fail = null)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        form.AddField("cheat_obscured", obscured);
        form.AddField("cheat_injection", injection);
        form.AddField("cheat_speed", speed);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/setCheat?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }
	
	/// <summary>
	/// success receives the single bool data.is_cheat parsed from the reply.
	/// </summary>
	public UnityWebRequest GetCheatUser(
        Action<bool> success,
        Action<int, string> fail = null)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/getCheat?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

			var responseBody = JsonUtility.FromJson<Response.CheatBody>(request.downloadHandler.text);

            if (success != null)
				success(responseBody.data.is_cheat);
        };

        StartCoroutine(Request(request, action));

        return request;
    }
	
    /// <summary>
    /// Both callbacks are optional, so a caller can send progress without waiting on the result.
    /// </summary>
    public UnityWebRequest SetProgress(
        Progress progress,
        Action success = null,
        Action<int, string> fail = null)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        // The whole Progress object is serialized to a JSON string and sent as one form field.
        // Only fields that JsonUtility serializes are included.
        form.AddField("progress", JsonUtility.ToJson(progress));

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/setProgress?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// Uses the session key stored in User.SessionKey at the moment of the call.
    /// </summary>
    public UnityWebRequest GetProgress(
		Action<Progress> success,
		Action<int, string> fail)
    {
		return GetProgress(User.SessionKey, success, fail);
    }

	/// <summary>
	/// Taking the key as a parameter lets a caller read progress for a key that is not yet stored
	/// in User.SessionKey. The reply's data.progress is decoded directly into a Progress object.
	/// </summary>
	public UnityWebRequest GetProgress(
		string sessionKey,
		Action<Progress> success,
		Action<int, string> fail)
	{
		var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/getProgress?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={sessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.ProgressBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.progress);
        };

        StartCoroutine(Request(request, action));

        return request;
	}

    /// <summary>
    /// GET with the session key only; success receives the data.friends array.
    /// </summary>
    public UnityWebRequest GetFriends(
        Action<Response.Friend[]> success,
        Action<int, string> fail)
    {
        var request = UnityWebRequest.Get($"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/getSocialFriends?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}&session_key={User.SessionKey}");

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            var responseBody = JsonUtility.FromJson<Response.FriendsBody>(request.downloadHandler.text);

            if (success != null)
                success(responseBody.data.friends);
        };

        StartCoroutine(Request(request, action));

        return request;
    }

    /// <summary>
    /// The social type enum is sent as its int value.
    /// </summary>
    public UnityWebRequest AddInviteFriend(
        long friendId,
        E_SocialType socialType,
        Action success,
        Action<int, string> fail)
    {
        var form = new WWWForm();
        form.AddField("session_key", User.SessionKey);
        // friendId is a long, so it is sent as text; an id larger than int.MaxValue reaches the
        // server unchanged.
        form.AddField("friend_id", friendId.ToString());
        form.AddField("social_type", (int)socialType);

        var request = UnityWebRequest.Post(
            $"{SingletonScriptableObject<GameConfig>.Instance.apiUrl}users/addInviteFriend?api_key={SingletonScriptableObject<GameConfig>.Instance.apiKey}",
            form);

        Action action = () =>
        {
            if (request.isNetworkError || request.isHttpError)
            {
                if (fail != null)
                    fail((int)request.responseCode, request.error);

                return;
            }

            if (success != null)
                success();
        };

        StartCoroutine(Request(request, action));

        return request;
    }
    #endregion
}
