/*
 * Persists across scene loads and keeps the player's clan state: the clan they belong to, a clan
 * they have applied to, the owner flag and the color shop data. Changes to membership, message and
 * color raise static events. These outlive any one subscriber, so listeners must unsubscribe
 * themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ClanManager : SingletonMonoBehaviour<ClanManager>
{
    public Response.Clan ClanMember { get; private set; }
    public Response.Clan ClanPretender { get; private set; }
    public bool IsOwner { get; set; }

    public static Action<Response.Clan> onClanMemberChanged;
    public static Action<string> onClanMessageChanged;
    public static Action<int> onClanColorChanged;

    public List<int> AvailableClanColorIds { get; set; }
    public int ClanColorPrice { get; set; }

    public bool IsClanMember { get { return ClanMember != null; } }

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    public void SetClanMember(Response.Clan value)
    {
        ClanMember = value;
        if (onClanMemberChanged != null)
            onClanMemberChanged(value);
    }

    /// <summary>
    /// Unlike the other setters, this raises no event.
    /// </summary>
    public void SetClanPretender(Response.Clan value)
    {
        ClanPretender = value;
    }

    /// <summary>
    /// SetClanMessage and SetClanColorId edit ClanMember in place, so both need a clan to be set.
    /// </summary>
    public void SetClanMessage(string value)
    {
        ClanMember.message = value;
        if (onClanMessageChanged != null)
            onClanMessageChanged(value);
    }

    public void SetClanColorId(int value)
    {
        ClanMember.color_id = value;
        if (onClanColorChanged != null)
            onClanColorChanged(value);
    }
}
