/*
 * Payload that only carries a list of id strings, starting empty.
 */
using System.Collections.Generic;

public class PresentReceiveSendParam
{
	public List<string> ids = new List<string>();
}
