/*
 * Turns JSON text into a T with Json.NET's default settings.
 */
using Newtonsoft.Json;

namespace Tallerel.Serialization
{
	public static class Serializer
	{
		public static T JsonDeserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
