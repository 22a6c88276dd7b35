// Stands in for UniRx's ObservableWWW and WWWErrorException: WWW requests as observables, run as coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using UnityEngine;

namespace UniRx
{
	public static class ObservableWWW
	{
		public static IObservable<WWW> GetWWW(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, null, headers ?? new Dictionary<string, string>()), progress, www => www);
		}

		public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, null, headers ?? new Dictionary<string, string>()), progress, www => www.bytes);
		}

		public static IObservable<WWW> PostWWW(string url, byte[] postData, Dictionary<string, string> headers, IProgress<float> progress = null)
		{
			return Fetch(() => new WWW(url, postData, headers ?? new Dictionary<string, string>()), progress, www => www);
		}

		/// <summary>Each subscription makes its own request; a non-empty www.error ends it with WWWErrorException.</summary>
		static IObservable<T> Fetch<T>(Func<WWW> request, IProgress<float> progress, Func<WWW, T> result)
		{
			return Observable.FromCoroutine<T>(o => Wait(request(), o, progress, result));
		}

		static IEnumerator Wait<T>(WWW www, IObserver<T> observer, IProgress<float> progress, Func<WWW, T> result)
		{
			using (www)
			{
				// a request never ends within the frame that made it
				do
				{
					if (progress != null) progress.Report(www.progress);
					yield return null;
				}
				while (!www.isDone);
				if (progress != null) progress.Report(www.progress);
				if (!string.IsNullOrEmpty(www.error))
				{
					observer.OnError(new WWWErrorException(www));
					yield break;
				}
				observer.OnNext(result(www));
				observer.OnCompleted();
			}
		}
	}

	public class WWWErrorException : Exception
	{
		public string RawErrorMessage { get; private set; }
		public bool HasResponse { get; private set; }
		public string Text { get; private set; }
		public HttpStatusCode StatusCode { get; private set; }
		public Dictionary<string, string> ResponseHeaders { get; private set; }
		public WWW WWW { get; private set; }

		/// <summary>Takes the status code from the STATUS header ("HTTP/1.1 503 ...") or else from the error ("503 Service Unavailable").</summary>
		public WWWErrorException(WWW www) : base(www.error)
		{
			WWW = www;
			RawErrorMessage = www.error;
			ResponseHeaders = www.responseHeaders ?? new Dictionary<string, string>();
			Text = www.text;
			string status;
			int code;
			if ((ResponseHeaders.TryGetValue("STATUS", out status) && TryCode(status, out code)) || TryCode(RawErrorMessage, out code))
			{
				HasResponse = true;
				StatusCode = (HttpStatusCode)code;
			}
		}

		static bool TryCode(string line, out int code)
		{
			code = 0;
			if (line == null) return false;
			foreach (var word in line.Split(' ', ':'))
			{
				// Any three-digit word from 100 to 599 counts as the code here, while UniRx's own
				// WWWErrorException parses only the first word of the error.
				if (word.Length == 3 && int.TryParse(word, out code) && code >= 100 && code < 600) return true;
			}
			code = 0;
			return false;
		}

		public override string ToString()
		{
			return RawErrorMessage + (string.IsNullOrEmpty(Text) ? "" : " " + Text);
		}
	}
}
