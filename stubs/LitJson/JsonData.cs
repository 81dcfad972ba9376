// Stand-in for LitJson's JsonData (not served by the registry here): the scripts name the type and call none of its members.
namespace LitJson
{
	public class JsonData {
	}
}
