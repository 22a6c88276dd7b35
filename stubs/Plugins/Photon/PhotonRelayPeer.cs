// Stands in for Photon's client connection to its cloud: binary requests to the relay under /photon/ of the settings' server, a thread that polls its events, and the encoding of the values sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal sealed class PhotonRelayPeer
{
	private readonly string url;
	private readonly int id;
	private readonly Queue<byte[]> events = new Queue<byte[]>();
	private volatile bool stopped;
	private volatile bool lost;

	private PhotonRelayPeer(string url, int id)
	{
		this.url = url;
		this.id = id;
	}

	/// <summary>True once the relay no longer knows this peer or can't be reached.</summary>
	internal bool Lost { get { return this.lost; } set { this.lost = value; } }

	internal static PhotonRelayPeer Connect(string url, string name)
	{
		BinaryReader answer = Post(url + "connect", w => w.Write(name ?? string.Empty), 15000);
		var peer = new PhotonRelayPeer(url, answer.ReadInt32());
		new Thread(peer.Poll) { IsBackground = true, Name = "PhotonPoll" }.Start();
		return peer;
	}

	/// <summary>Runs an operation on the relay and gives its answer.</summary>
	internal BinaryReader Request(string operation, Action<BinaryWriter> fields)
	{
		return Post(this.url + operation, w => { w.Write(this.id); fields(w); }, 15000);
	}

	/// <summary>The events received since the last call, oldest first.</summary>
	internal byte[][] Take()
	{
		lock (this.events)
		{
			byte[][] taken = this.events.ToArray();
			this.events.Clear();
			return taken;
		}
	}

	internal void Stop()
	{
		this.stopped = true;
	}

	/// <summary>
	/// Photon reads incoming events only when the client calls Service or DispatchIncomingCommands.
	/// Here a background thread polls the relay and queues events until Take.
	/// </summary>
	private void Poll()
	{
		DateTime lastAnswer = DateTime.UtcNow;
		while (!this.stopped)
		{
			try
			{
				BinaryReader answer = this.Request("poll", w => { });
				lastAnswer = DateTime.UtcNow;
				for (int count = answer.ReadInt32(); count > 0; count--)
				{
					byte[] e = answer.ReadBytes(answer.ReadInt32());
					lock (this.events) this.events.Enqueue(e);
				}
			}
			catch (Exception e)
			{
				var web = e as WebException;
				bool unknown = web != null && web.Response is HttpWebResponse && ((HttpWebResponse)web.Response).StatusCode == HttpStatusCode.NotFound;
				if (unknown || DateTime.UtcNow - lastAnswer > TimeSpan.FromSeconds(10))
				{
					this.lost = true;
					return;
				}
				Thread.Sleep(200);
			}
		}
	}

	private static BinaryReader Post(string url, Action<BinaryWriter> fields, int timeout)
	{
		var body = new MemoryStream();
		var writer = new BinaryWriter(body);
		fields(writer);
		writer.Flush();
		var request = (HttpWebRequest)WebRequest.Create(url);
		request.Method = "POST";
		request.Proxy = null;
		request.KeepAlive = false;
		request.Timeout = request.ReadWriteTimeout = timeout;
		request.ServicePoint.ConnectionLimit = 16;
		request.ContentLength = body.Length;
		using (Stream stream = request.GetRequestStream()) body.WriteTo(stream);
		var answer = new MemoryStream();
		using (WebResponse response = request.GetResponse())
		using (Stream stream = response.GetResponseStream())
		{
			var buffer = new byte[8192];
			for (int n; (n = stream.Read(buffer, 0, buffer.Length)) > 0; ) answer.Write(buffer, 0, n);
		}
		answer.Position = 0;
		return new BinaryReader(answer);
	}

	// ---- the values that properties and RPCs carry ----

	internal static void WriteBlob(BinaryWriter w, object value)
	{
		var stream = new MemoryStream();
		WriteValue(new BinaryWriter(stream), value);
		w.Write((int)stream.Length);
		w.Write(stream.ToArray());
	}

	internal static object ReadBlob(BinaryReader r)
	{
		return ReadValue(new BinaryReader(new MemoryStream(r.ReadBytes(r.ReadInt32()))));
	}

	internal static void WriteProps(BinaryWriter w, Hashtable properties)
	{
		w.Write(properties == null ? 0 : properties.Count);
		if (properties == null) return;
		foreach (KeyValuePair<object, object> pair in properties)
		{
			WriteBlob(w, pair.Key);
			WriteBlob(w, pair.Value);
		}
	}

	internal static Hashtable ReadProps(BinaryReader r)
	{
		var properties = new Hashtable();
		for (int count = r.ReadInt32(); count > 0; count--)
		{
			object key = ReadBlob(r);
			properties[key] = ReadBlob(r);
		}
		return properties;
	}

	/// <summary>
	/// Only null, string, int, bool, float, byte[], Vector3 and object[] can be sent here. Photon's
	/// own serialization also handles types such as short, long, double and Hashtable.
	/// </summary>
	private static void WriteValue(BinaryWriter w, object value)
	{
		if (value == null) w.Write((byte)0);
		else if (value is string) { w.Write((byte)1); w.Write((string)value); }
		else if (value is int) { w.Write((byte)2); w.Write((int)value); }
		else if (value is bool) { w.Write((byte)3); w.Write((bool)value); }
		else if (value is float) { w.Write((byte)4); w.Write((float)value); }
		else if (value is byte[]) { w.Write((byte)5); w.Write(((byte[])value).Length); w.Write((byte[])value); }
		else if (value is Vector3) { var v = (Vector3)value; w.Write((byte)6); w.Write(v.x); w.Write(v.y); w.Write(v.z); }
		else if (value is object[])
		{
			w.Write((byte)7);
			w.Write(((object[])value).Length);
			foreach (object item in (object[])value) WriteValue(w, item);
		}
		else throw new ArgumentException("Photon can't send a " + value.GetType() + ".");
	}

	private static object ReadValue(BinaryReader r)
	{
		switch (r.ReadByte())
		{
			case 1: return r.ReadString();
			case 2: return r.ReadInt32();
			case 3: return r.ReadBoolean();
			case 4: return r.ReadSingle();
			case 5: return r.ReadBytes(r.ReadInt32());
			case 6: return new Vector3(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
			case 7:
				var items = new object[r.ReadInt32()];
				for (int i = 0; i < items.Length; i++) items[i] = ReadValue(r);
				return items;
			default: return null;
		}
	}
}
