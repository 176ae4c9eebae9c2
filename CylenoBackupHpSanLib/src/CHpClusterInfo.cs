/*
 * Wraps the XML node that describes one storage cluster and exposes its attributes and child
 * elements as typed values read from the node on each access. Volumes, VirtualIps and SystemNames
 * build fresh wrapper arrays on every call rather than caching them. The lookup methods scan
 * Volumes and hand off to per-volume searches. ReplaceNode swaps in a new node and resets the
 * shared signatures object, so later reads see the new XML.
 */
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
	public class CHpClusterInfo
	{
		XmlNode _rootNode;
		/// <summary>
		/// Created once and shared: snapshots reach it through their Cluster to test clone points,
		/// so ReplaceNode resets this same object instead of creating a new one.
		/// </summary>
		CHpSnapshotSignaturesInfo _volSnapSignatures;

		internal CHpClusterInfo(XmlNode rootNode)
		{
			_rootNode = rootNode;
			_volSnapSignatures = new CHpSnapshotSignaturesInfo(_rootNode);
		}

		public string Name
		{
			get { return CXmlHelper.GetAttrValue(_rootNode, "name"); }
		}

		public long SpaceTotal
		{
			get { return CXmlHelper2.GetAttrAsInt64(_rootNode, "spaceTotal"); }
		}
		public long UnprovisionedSpace
		{
			get { return CXmlHelper2.GetAttrAsInt64(_rootNode, "unprovisionedSpace"); }
		}

		public CHpSnapshotSignaturesInfo VolSnapSignatures
		{
			get { return _volSnapSignatures; }
		}

		public CHpClusterVirtualIp[] VirtualIps
		{
			get
			{
				List<CHpClusterVirtualIp> virtualIps = new List<CHpClusterVirtualIp>();
				XmlNode[] vipNodes = this.VipNodes;
				foreach (XmlNode vipNode in vipNodes)
				{
					virtualIps.Add(new CHpClusterVirtualIp(vipNode));
				}
				return virtualIps.ToArray();
			}
		}

		public string[] SystemNames
		{
			get
			{
				List<string> systemNames = new List<string>();
				XmlNode[] nsmNodes = CXmlHelper.FindChildNodesByName(_rootNode, "nsm");
				foreach (XmlNode nsmNode in nsmNodes)
				{
					systemNames.Add(CXmlHelper.GetAttrValue(nsmNode, "name"));
				}
				return systemNames.ToArray();
			}
		}

		XmlNode[] VolumeNodes
		{
			get { return CHpClusterInfo.GetVolumeNodes(_rootNode); }
		}
		XmlNode[] VipNodes
		{
			get { return CHpClusterInfo.GetVipNodes(_rootNode); }
		}

		/// <summary>
		/// Each read parses the child nodes again and builds new CHpVolumeInfo objects that point
		/// back to this cluster, so loops that call Volumes repeatedly repeat the work.
		/// </summary>
		public CHpVolumeInfo[] Volumes
		{
			get
			{
				List<CHpVolumeInfo> volumes = new List<CHpVolumeInfo>();
				XmlNode[] nodes = this.VolumeNodes;
				foreach (XmlNode node in nodes)
				{
					volumes.Add(new CHpVolumeInfo(node, this));
				}
				return volumes.ToArray();
			}
		}

		/// <summary>
		/// Skips volumes flagged as deleting, then compares the target IQN case-sensitively with
		/// invariant culture and returns the first match, or null when nothing matches.
		/// </summary>
		public CHpVolumeInfo FindVolumeByIqn(string iqn)
		{
			foreach (CHpVolumeInfo volume in Volumes)
			{
				if (volume.Deleting)
					continue;
				if (string.Compare(volume.Lun.TargetIQN, iqn, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return volume;
				}
			}
			return null;
		}

		/// <summary>
		/// The Get variants wrap the Find variants and throw an exception naming the cluster
		/// instead of returning null.
		/// </summary>
		public CHpVolumeInfo GetVolumeByIqn(string iqn)
		{
			CHpVolumeInfo volume = FindVolumeByIqn(iqn);
			if (volume == null)
			{
				throw ExceptionFactory.Create("Volume with iqn '{0}' was not found in cluster '{1}'", iqn, Name);
			}
			return volume;
		}

		public CHpVolumeInfo FindVolumeByName(string name)
		{
			return CHpVolumeInfo.FindByName(name, Volumes);
		}

		public CHpVolumeInfo GetVolumeByName(string name)
		{
			CHpVolumeInfo volume = FindVolumeByName(name);
			if (volume == null)
			{
				throw ExceptionFactory.Create("Volume with name '{0}' was not found in cluster '{1}'", name, Name);
			}
			return volume;
		}

		/// <summary>
		/// Case-sensitive comparison: the first cluster in the array wins, and the result is null
		/// when none match.
		/// </summary>
		public static CHpClusterInfo FindByName(string name, CHpClusterInfo[] clusters)
		{
			foreach (CHpClusterInfo cluster in clusters)
			{
				if (string.Compare(cluster.Name, name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return cluster;
				}
			}
			return null;
		}

		/// <summary>
		/// Volumes are searched in document order, so if two volumes hold snapshots with the same
		/// name, the snapshot from the earlier volume is returned.
		/// </summary>
		public CHpSnapshotInfo FindSnapshotByName(string name)
		{
			foreach (CHpVolumeInfo volume in Volumes)
			{
				CHpSnapshotInfo snapshot = volume.FindSnapshotByName(name);
				if (snapshot != null)
				{
					return snapshot;
				}
			}
			return null;
		}

		public CHpSnapshotInfo FindSnapshotByIqn(string iqn)
		{
			foreach (CHpVolumeInfo volume in Volumes)
			{
				CHpSnapshotInfo snapshot = volume.FindSnapshotByIqn(iqn);
				if (snapshot != null)
				{
					return snapshot;
				}
			}
			return null;
		}

		internal static XmlNode[] GetVolumeNodes(XmlNode clusterRoot)
		{
			return CXmlHelper.FindChildNodesByName(clusterRoot, "volume");
		}

		internal static XmlNode[] GetVipNodes(XmlNode clusterRoot)
		{
			return CXmlHelper.FindChildNodesByName(clusterRoot, "vip");
		}

		/// <summary>
		/// The root must be replaced before Reset runs, so the signatures are rebuilt from the new
		/// node rather than the old one.
		/// </summary>
		internal void ReplaceNode(XmlNode xmlNode)
		{
			_rootNode = CXmlHelper.ReplaceNode(_rootNode, xmlNode);
			_volSnapSignatures.Reset(_rootNode);
		}
	}
}
