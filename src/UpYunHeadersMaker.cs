/*
 * Builds the Authorization and Date headers for signed storage requests and checks JSON replies
 * for an error body. The signature is the lowercase hex MD5 of method, path, date, content length
 * and the MD5 of the password, joined with ampersands.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using System.Text;
using LitJson;
public class UpYunHeadersMaker : MonoBehaviour {
    // Use this for initialization
    void Start () {
	
    }
	
    // Update is called once per frame
    void Update () {
	
    }

    public static Dictionary<string, string> getUpYunHeader(string operatorName, string password, string path, long contentSize, string method){
        Dictionary<string, string> dic = new Dictionary<string, string> ();
        // The same RFC 1123 date string goes into both the signature and the Date header, so the
        // two must stay one value.
        string strdate = DateTime.UtcNow.ToString ("r");
        string signature = Md5Sum (method + "&" + path + "&" + strdate + "&" + contentSize + "&" + Md5Sum (password));
        dic.Add("Authorization", "UpYun " +operatorName + ":" + signature);
        dic.Add("Date", strdate);
        
        return dic;
    }
    public static string Md5Sum(string input)  
    {  
        // Use input string to calculate MD5 hash  
        MD5 md5 = System.Security.Cryptography.MD5.Create();  
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);  
        byte[] hash = md5.ComputeHash(inputBytes);  
        // Convert the byte array to hexadecimal string  
        StringBuilder sb = new StringBuilder();  
        for (int i = 0; i < hash.Length; i++)  
        {  
            sb.Append(hash[i].ToString("X2"));  
        }  
        return sb.ToString().ToLower();  
    }

    /// <summary>
    /// A reply counts as an error only when msg, code and id are all present; a missing key throws
    /// KeyNotFoundException, which is caught and returns false.
    /// </summary>
    public static bool isErrorResult(string result){
        JsonData jd = JsonMapper.ToObject (result);
        if (jd == null) {
            return false;
        }
        try {
            string msg = (string)jd ["msg"];
            string code = jd ["code"].ToString();
            string id = (string)jd["id"];
            
            Debug.Log (result);
            return true;
        } catch (KeyNotFoundException) {
            return false;
        }
    }

}
