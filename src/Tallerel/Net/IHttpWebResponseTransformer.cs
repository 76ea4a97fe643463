/*
 * Takes a response and its content string and returns a transformed content string.
 */
using System.Net;

namespace Tallerel.Net
{
	public interface IHttpWebResponseTransformer
	{
		string TransformResponse(HttpWebResponse response, string responseContent);
	}
}
