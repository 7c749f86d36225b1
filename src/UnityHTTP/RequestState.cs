/*
 * Names a request's states in declared order, Waiting, Reading and Done; Waiting is zero and so
 * the default.
 */
using ThreadPool = System.Threading.ThreadPool;
using HttpWebRequest = System.Net.HttpWebRequest;
using HttpWebResponse = System.Net.HttpWebResponse;
using HttpStatusCode = System.Net.HttpStatusCode;
using WebException = System.Net.WebException;
using UnityEngine;
using ICSharpCode.SharpZipLib.GZip;

namespace UnityHTTP
{
	public enum RequestState {
		Waiting,
		Reading,
		Done
	}
}
