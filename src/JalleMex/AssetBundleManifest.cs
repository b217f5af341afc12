/*
 * Maps the manifest XML onto classes for `XmlSerializer`. A `Manifest` root holds `Bundle`
 * elements, each of which holds `Asset` elements, and every value is read from XML attributes as a
 * plain string.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using online.common.services.photon;

namespace JalleMex
{
	[XmlRoot("Manifest")]
	public class ManifestElement
	{
		[XmlAttribute]
		public string rootDirectory;
		[XmlAttribute]
		public string manifestFileSha1;
		[XmlElement("Bundle", typeof(BundleElement))]
		public List<BundleElement> bundles = new List<BundleElement>();

		/// <summary>
		/// Returns the same list instance as `bundles`, so changes through either name are shared.
		/// </summary>
		public List<BundleElement> assetBundles { get { return bundles; } }
	}

	[XmlRoot("Bundle")]
	public class BundleElement
	{
		[XmlAttribute]
		public string name;
		[XmlAttribute]
		public string sha1;
		/// <summary>
		/// Kept as text; nothing here converts it to a number.
		/// </summary>
		[XmlAttribute]
		public string size;
		[XmlElement("Asset", typeof(AssetElement))]
		public List<AssetElement> assets = new List<AssetElement>();
	}

	[XmlRoot("Asset")]
	public class AssetElement
	{
		[XmlAttribute]
		public string path;
		[XmlAttribute]
		public string type;
		public AssetElement(string n, string t)
		{
			this.path = n;
			this.type = t;
		}
		/// <summary>
		/// `XmlSerializer` needs this parameterless constructor. The defaults it sets stay only
		/// when the XML omits the `path` or `type` attribute.
		/// </summary>
		public AssetElement()
		{
			this.path = AuthenticatePhotonClientResponse.StopAllConnections("\0\u0004\0\u0006\u0013\u0005\u0010\u0003\u0013\u0013\u0014", 8081);
			this.type = AuthenticatePhotonClientResponse.StopAllConnections("⏀⎈⏀⎴⎵⎱⎴⎲⎵⎵⎶", 9200);
		}
	}
}
