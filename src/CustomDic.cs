/*
 * Stores a string-to-int dictionary in a ScriptableObject asset. Unity serializes the two parallel
 * lists, and the serialization callbacks copy data between them and the dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
[CreateAssetMenu(fileName = "CustomDic", menuName = "Creat CustomDic Asset")]
public class CustomDic : ScriptableObject, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<string> m_keys = new List<string>();
    [SerializeField]
    private List<int> m_values = new List<int>();
    public Dictionary<string, int> dic = new Dictionary<string, int>();

    void ISerializationCallbackReceiver.OnAfterDeserialize()
    {
        dic.Clear();
        // If the lists differ in length, an error is logged and the dictionary stays empty; a
        // repeated key keeps its last value.
        if (m_keys.Count != m_values.Count)
            Debug.LogError("m_keys与m_values长度不一致!");
        else
        {
            for (var i = 0; i < m_keys.Count; i++)
            {
                dic[m_keys[i]] = m_values[i];
            }
        }
    }

    void ISerializationCallbackReceiver.OnBeforeSerialize()
    {
        m_keys.Clear();
        m_values.Clear();

        foreach (var kvp in dic)
        {
            m_keys.Add(kvp.Key);
            m_values.Add(kvp.Value);
        }
    }
}
