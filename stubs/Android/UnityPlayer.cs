// Stand-in for Unity's Android player class com.unity3d.player.UnityPlayer: the host sets currentActivity before
// the scripts start, and UnitySendMessage hands a message to GameObject.Find(...).SendMessage.
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer {
		public static object currentActivity;

		public static void UnitySendMessage(string gameObject, string methodName, string message)
		{
			// Delivered at once here; Unity's own UnitySendMessage queues the message for the main
			// thread.
			GameObject target = GameObject.Find(gameObject);
			if (target != null)
				target.SendMessage(methodName, message);
			else
				Debug.Log("UnitySendMessage: no GameObject " + gameObject);
		}
	}
}
