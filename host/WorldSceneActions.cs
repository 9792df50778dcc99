// The conversation FSM's PlayMaker "Call Method" action (PlayMaker's own action library is not here) in
// plainest form: entering the state calls Conversation.Say with its line.
using HutongGames.PlayMaker;

public class ConversationSay : FsmStateAction
{
	public Conversation conversation;
	public FsmString line;

	public override void OnEnter()
	{
		conversation.Say(line.Value);
		Finish();
	}
}
