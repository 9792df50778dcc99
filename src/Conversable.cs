/*
 * Lets a creature be greeted from the console and then routes talk either to a scripted
 * Conversation or to a Questionable that answers questions. Each instance adds itself to a static
 * list on Awake and removes itself on destroy, and that list decides which creature of a species
 * takes a greeting. HandleCommand starts a conversation through SetState, which hooks the console
 * to this creature, steers it toward the player and raises OnStartConversation. While conversing,
 * Hear and Say carry messages, and a "bye" code from either side ends the conversation through
 * SetState.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static DG.Tweening.DOTween;
using Sequence = DG.Tweening.Sequence;

[RequireComponent(typeof(IViewTargetMoverToTarget))]
public class Conversable : MonoBehaviour
{
    public enum Mode
    {
        conversation,
        question,
    }

    private enum State
    {
        notConversing,
        conversing,
    }

    [HideInInspector]
    public bool isNameKnownToPlayer;
    private static readonly float CONVERSATION_DISTANCE = 75f;
    /// <summary>
    /// Filled by Awake and emptied by OnDestroy, so it holds only creatures that have woken and not
    /// been destroyed; NameDisplay reads it to spawn labels.
    /// </summary>
    public static List<Conversable> conversables = new List<Conversable>();

    public event Action OnStartConversation;

    public string creatureName;
    [HideInInspector]
    public string creatureNameLower;
    public string creatureSpecies;
    [HideInInspector]
    public string creatureSpeciesLower;
    public Mode defaultMode;

    private Questionable questionable;
    private Conversation conversation;

    private IViewTargetMoverToTarget iViewTargetMover;

    private State state;
    private LogEntryData latestLogEntry;

    private Mode currentMode;

    private void Awake()
    {
        if (conversables == null)
        {
            conversables = new List<Conversable>();
        }
        
        conversables.Add(this);
        
        questionable = GetComponent<Questionable>();
        conversation = GetComponent<Conversation>();

        if (!questionable && !conversation)
        {
            Debug.LogError("Conversable must either have a Questionable or a Conversation component attached.", this);
        }
        
        creatureNameLower = creatureName.ToLower();
        creatureSpeciesLower = creatureSpecies.ToLower();

        // Prefers defaultMode but falls back to whichever component exists, so defaultMode
        // question with only a Conversation gives conversation mode. If neither exists, the error
        // above is logged and currentMode keeps its default value, conversation.
        switch (defaultMode)
        {
            case Mode.conversation:
                if (conversation)
                {
                    currentMode = Mode.conversation;
                }
                else if (questionable)
                {
                    currentMode = Mode.question;
                }
                break;
            case Mode.question:
                if (questionable)
                {
                    currentMode = Mode.question;
                }
                else if (conversation)
                {
                    currentMode = Mode.conversation;
                }
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
        
        iViewTargetMover = GetComponent<IViewTargetMoverToTarget>();
    }

    private void OnEnable()
    {
        ConsoleController.OnFunctionCall += HandleCommand;        
    }

    private void OnDisable()
    {
        ConsoleController.OnFunctionCall -= HandleCommand;
    }

    private void OnDestroy()
    {
        conversables.Remove(this);
    }

    private void HandleCommandQuietly(string raw, int timestamp)
    {
        HandleCommand(raw, timestamp);
    }

    /// <summary>
    /// A conversation starts, and Handled is returned, only when all of these hold: this creature
    /// is not already conversing, the first word matches the "Hello" code, the player is within
    /// CONVERSATION_DISTANCE, and the second word equals this creature's name or species. Any other
    /// input returns NotHandled, and words after the second are ignored.
    /// </summary>
    private ConsoleCallbackResult HandleCommand(string raw, int timestamp)
    {
        ConsoleCallbackCommand consoleCallbackCommand = ConsoleCallbackCommand.NotHandled;
        if (state != State.conversing)
        {
            string rawLower = raw.ToLower().Trim();
            string[] commandArray = rawLower.Split(' ');
            string firstWord = commandArray[0];


            if (QuestionLoader.DoesMatchCode(firstWord, "Hello"))
            {
                bool isInRange = (transform.position - WhalePlayer.PlayerInstance.transform.position).magnitude < CONVERSATION_DISTANCE;

                if (isInRange)
                {
                    string name = string.Empty;

                    if (commandArray.Length > 1)
                    {
                        name = commandArray[1];
                    }

                    if (name != string.Empty)
                    {
                        if (name == creatureNameLower || name == creatureSpeciesLower)
                        {
                            // A greeting by name always goes to this creature; a greeting by
                            // species first checks whether another creature of that species is
                            // nearer to the player.
                            if (name != creatureNameLower)
                            {
                                // Squared distances keep the same order without a square root. The
                                // value is never lowered, so a single nearer candidate is enough
                                // for this creature to decline.
                                float closestDistance = (transform.position - WhalePlayer.Position).sqrMagnitude;

                                foreach (Conversable conversable in conversables)
                                {
                                    if (name == creatureSpeciesLower && conversable.creatureSpeciesLower != creatureSpeciesLower)
                                    {
                                        continue;
                                    }

                                    // A disabled or conversing creature would not answer, so it
                                    // does not take the greeting from this one.
                                    if (conversable == this || !conversable.isActiveAndEnabled || conversable.state == State.conversing)
                                    {
                                        continue;
                                    }

                                    float distance = (conversable.transform.position - WhalePlayer.Position).sqrMagnitude;

                                    if (distance < closestDistance)
                                    {
                                        // Returns while still NotHandled, leaving the greeting to
                                        // the nearer creature, which runs this same check in its
                                        // own handler. Example: this creature 30 units from the
                                        // player and another at 20 gives 900 against 400, so this
                                        // one declines.
                                        return new ConsoleCallbackResult
                                        {
                                            consoleCallbackCommand = consoleCallbackCommand,
                                            handler = this
                                        };
                                    }
                                }
                            }
                            
                            // The state is set before Hello is heard, so the console is hooked
                            // and, in conversation mode, the FSM is enabled before the greeting
                            // reaches it.
                            SetState(State.conversing);
                            Hear("Hello");
                        
                            consoleCallbackCommand = ConsoleCallbackCommand.Handled;
                        }
                    }  
                }
            }
        }

        return new ConsoleCallbackResult {consoleCallbackCommand = consoleCallbackCommand, handler = this};
    }

    /// <summary>
    /// A "bye" code ends the conversation and is not passed on. Otherwise conversation mode hands
    /// the text to Conversation, which raises OnHear, and question mode sends the Questionable's
    /// answer straight back through Say.
    /// </summary>
    public void Hear(string message)
    {
        if (QuestionLoader.DoesMatchCode(message, "bye"))
        {
            EndConversation();
            return;
        }
        
        switch (currentMode)
        {
            case Mode.conversation:
                conversation.Hear(message);
                break;
            case Mode.question:
                Say(questionable.AskQuestion(message));
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// A "bye" code ends the conversation instead of being logged. Any other text becomes a chat
    /// log entry, and the latest entry is kept so that SetState can expire it when the conversation
    /// ends.
    /// </summary>
    public void Say(string message)
    {
        if (QuestionLoader.DoesMatchCode(message, "bye"))
        {
            EndConversation();
            return;
        }
        
        latestLogEntry = Log.AddEntry(LogEntryType.chat, message);
    }

    private void EndConversation()
    {
        SetState(State.notConversing);
    }

    private void SetState(State newState)
    {
        state = newState;
        switch (newState)
        {
            case State.notConversing:
                ConsoleController.ConsoleInstance.UnhookConversable();
                iViewTargetMover.RemoveTarget();
                latestLogEntry.Expire();

                switch (currentMode)
                {
                    case Mode.conversation:
                        conversation.EndConversation();
                        break;
                    case Mode.question:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                break;
            case State.conversing:
                // Set before OnStartConversation is raised, so a listener such as NameObject
                // already sees the name as known when it refreshes.
                isNameKnownToPlayer = true;  
                ConsoleController.ConsoleInstance.HookUpConversable(this);

                switch (currentMode)
                {
                    case Mode.conversation:
                        if (conversation)
                        {
                            conversation.StartConversation();
                        }

                        break;
                    case Mode.question:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                // Hands the mover the view target named "player", so the creature turns toward the
                // player for the rest of the conversation.
                iViewTargetMover.MoveToTarget(ViewTarget.Find("player"));             
                OnStartConversation?.Invoke();
                break;
            default:
                throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
        }
    }
}
