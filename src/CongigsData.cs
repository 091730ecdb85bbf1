/*
 * Loads a JSON text resource at startup, deserializes it into DataJsonRoot and logs the ID and
 * value of each TuoLuoBase entry.
 */
using JsonConfigs;
using Newtonsoft.Json;
using UnityEngine;

public class CongigsData : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        string str= Resources.Load(ResPath.tuoluobasePath).ToString();

        Debug.Log("tuoluobase==="+ str);
        

        TuoLuoBase[] roots = JsonConvert.DeserializeObject<DataJsonRoot>(str).TuoLuoBase;

        foreach (TuoLuoBase item in roots)
        {
            Debug.Log(item.ID + "   +    " + item);
        }


    }

}
