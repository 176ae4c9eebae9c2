/*
 * Wraps a snapshot XML node together with its owning cluster and reads attributes on demand. The
 * cluster reference links the snapshot to cluster-wide data: clone-point status comes from the
 * cluster's signatures object, and restore clones come from the cluster's volume list. Static
 * helpers search snapshot arrays by name, IQN, serial number or creation date.
 */
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
	public class CHpSnapshotInfo
	{
		XmlNode _rootNode;
		CHpClusterInfo _cluster;

		public CHpSnapshotInfo(XmlNode rootNode, CHpClusterInfo cluster)
		{
			_rootNode = rootNode;
			_cluster = cluster;
		}

		public CHpClusterInfo Cluster
		{
			get { return _cluster; }
		}

		public string Name
		{
			get { return CXmlHelper.GetAttrValue(_rootNode, "name"); }
		}

		/// <summary>
		/// Builds a new CHpLunInfo over this same node on every read.
		/// </summary>
		public CHpLunInfo Lun
		{
			get { return new CHpLunInfo(_rootNode, _cluster); }
		}

		public string SerialNumber
		{
			get { return CXmlHelper.GetAttrValue(_rootNode, "serialNumber"); }
		}

		public string VolumeSerial
		{
			get { return CXmlHelper.GetAttrValue(_rootNode, "volumeSerial"); }
		}

		public bool Deleting
		{
			get { return CXmlHelper2.GetAttrAsBoolean(_rootNode, "deleting"); }
		}

		public bool ApplicationManaged
		{
			get { return CXmlHelper2.GetAttrAsBoolean(_rootNode, "applicationManaged"); }
		}

		public string Availability
		{
			get { return CXmlHelper2.FindAttrAsString(_rootNode, "availability", string.Empty); }
		}

		/// <summary>
		/// The comparison ignores case, unlike the name and IQN lookups, which are case-sensitive.
		/// </summary>
		public bool IsSerealNumberEqual(string serialNumber)
		{
			return (string.Compare(SerialNumber, serialNumber, true, System.Globalization.CultureInfo.InvariantCulture) == 0);
		}

		public bool IsClonePoint
		{
			get { return _cluster.VolSnapSignatures.IsClonePoint(SerialNumber); }
		}

		/// <summary>
		/// Collects every volume in the owning cluster that reports IsRestoreSmartCopy and returns
		/// them in document order.
		/// </summary>
		public CHpVolumeInfo[] EnumRestoreClones()
		{
			List<CHpVolumeInfo> volumes = new List<CHpVolumeInfo>();
			foreach (CHpVolumeInfo volume in _cluster.Volumes)
			{
				if (volume.IsRestoreSmartCopy)
				{
					volumes.Add(volume);
				}
			}
			return volumes.ToArray();
		}

		public static string[] GetNames(CHpSnapshotInfo[] snapshots)
		{
			List<string> names = new List<string>();

			foreach (CHpSnapshotInfo snapshot in snapshots)
			{
				names.Add(snapshot.Name);
			}

			return names.ToArray();
		}

		public static CHpSnapshotInfo FindByName(string name, CHpSnapshotInfo[] snapshots)
		{
			foreach (CHpSnapshotInfo snapshot in snapshots)
			{
				if (string.Compare(snapshot.Name, name, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return snapshot;
				}
			}
			return null;
		}

		/// <summary>
		/// Snapshots flagged as deleting are skipped, and the IQN is compared case-sensitively.
		/// </summary>
		public static CHpSnapshotInfo FindByIqn(string iqn, CHpSnapshotInfo[] snapshots)
		{
			foreach (CHpSnapshotInfo snapshot in snapshots)
			{
				if (snapshot.Deleting)
					continue;

				if (string.Compare(snapshot.Lun.TargetIQN, iqn, false, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return snapshot;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null for an empty array. The first element seeds the result, and the strict
		/// greater-than keeps the earlier snapshot on ties: for dates 10:00, 11:00 and 11:00, the
		/// second snapshot is returned.
		/// </summary>
		public static CHpSnapshotInfo FindLatest(CHpSnapshotInfo[] snapshots)
		{
			CHpSnapshotInfo latest = null;
			foreach (CHpSnapshotInfo snapshot in snapshots)
			{
				if (latest == null)
				{
					latest = snapshot;
				}
				if (snapshot.Lun.CreationDate > latest.Lun.CreationDate)
				{
					latest = snapshot;
				}
			}
			return latest;
		}

		/// <summary>
		/// The comparison ignores case, and unlike FindByIqn it does not skip snapshots flagged as
		/// deleting.
		/// </summary>
		public static CHpSnapshotInfo FindBySerialNumber(string serialNumber, CHpSnapshotInfo[] snapshots)
		{
			foreach (CHpSnapshotInfo snapshot in snapshots)
			{
				if (string.Compare(snapshot.SerialNumber, serialNumber, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return snapshot;
				}
			}
			return null;
		}
	}
}
