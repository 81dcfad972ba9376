/* Stand-in for the Unity player's UnitySendMessage, which native plug-ins call: the engine stand-in registers
   the C# side at start, which hands each message to GameObject.Find(...).SendMessage. */
typedef void (*SendMessageCallback)(const char *gameObject, const char *methodName, const char *message);

static SendMessageCallback sendMessage;

void UnityRegisterSendMessage(SendMessageCallback callback)
{
	sendMessage = callback;
}

void UnitySendMessage(const char *gameObject, const char *methodName, const char *message)
{
	if (sendMessage)
		sendMessage(gameObject, methodName, message);
}
