/*
 * Runs a PlayMakerFSM that stays disabled except between StartConversation and EndConversation,
 * both of which Conversable calls. Incoming text is raised as OnHear. Say passes outgoing text to
 * Conversable, which logs it or ends the conversation on "bye", and then raises OnSay.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core.Enums;
using DG.Tweening.Plugins;
using TMPro;
using UnityEngine;
using static DG.Tweening.DOTween;

[RequireComponent(typeof(Conversable))]
[RequireComponent(typeof(PlayMakerFSM))]
public class Conversation : MonoBehaviour
{
    private PlayMakerFSM conversationFsm;

    private Conversable conversable;
    
    public event Action<string> OnHear;
    
    public event Action<string> OnSay;

    private LogEntryData latestLogEntry;
    
    private void Awake()
    {
        conversable = GetComponent<Conversable>();
        
        conversationFsm = GetComponent<PlayMakerFSM>();
        // Disabled on wake, so the FSM does not run before a conversation starts.
        conversationFsm.enabled = false;
    }
    
    public void StartConversation()
    {
        conversationFsm.enabled = true;
    }

    public void EndConversation()
    {
        conversationFsm.enabled = false;
    }

    public void Hear(string text)
    {
        OnHear?.Invoke(text);
    }

    public void Say(string text)
    {
        conversable.Say(text);
        OnSay?.Invoke(text);
    }
}
