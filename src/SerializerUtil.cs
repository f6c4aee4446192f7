using System.Collections.Generic;
using System.IO;

/// <summary>
/// One line of version.bin: a resource name with its hash and version.
/// </summary>
public class VersionEntry
{
    public string name;
    public string hashcode;
    public int version;
}

/// <summary>
/// Reads and writes version.bin: an int count, then name, hashcode and version of each entry, as
/// BinaryWriter writes them.
/// </summary>
public class SerializerUtil
{
    private List<VersionEntry> versionList = new List<VersionEntry>();

    /// <summary>
    /// A missing file leaves the list empty.
    /// </summary>
    public void DeserializeLocal(string path)
    {
        versionList.Clear();
        if (!File.Exists(path))
        {
            return;
        }
        Deserialize(File.ReadAllBytes(path));
    }

    public void DeserializeServer(byte[] bytes)
    {
        versionList.Clear();
        Deserialize(bytes);
    }

    private void Deserialize(byte[] bytes)
    {
        using (BinaryReader br = new BinaryReader(new MemoryStream(bytes)))
        {
            int count = br.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                VersionEntry ve = new VersionEntry();
                ve.name = br.ReadString();
                ve.hashcode = br.ReadString();
                ve.version = br.ReadInt32();
                versionList.Add(ve);
            }
        }
    }

    public void Serialize(string path)
    {
        using (BinaryWriter bw = new BinaryWriter(File.Create(path)))
        {
            bw.Write(versionList.Count);
            foreach (VersionEntry ve in versionList)
            {
                bw.Write(ve.name);
                bw.Write(ve.hashcode);
                bw.Write(ve.version);
            }
        }
    }

    public List<VersionEntry> GetVersionList()
    {
        return versionList;
    }

    public bool ContainsKey(string name)
    {
        return versionList.Exists(v => v.name == name);
    }

    /// <summary>
    /// Null when no entry has that name.
    /// </summary>
    public VersionEntry GetValue(string name)
    {
        return versionList.Find(v => v.name == name);
    }

    /// <summary>
    /// Replaces the entry of the same name, else adds it.
    /// </summary>
    public void AddOne(VersionEntry ve)
    {
        int i = versionList.FindIndex(v => v.name == ve.name);
        if (i >= 0)
        {
            versionList[i] = ve;
        }
        else
        {
            versionList.Add(ve);
        }
    }
}
