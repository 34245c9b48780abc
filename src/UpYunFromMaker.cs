using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;

public class UpYunFromMaker : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public static WWWForm getUpYunFrom(string operatorName, string password, string path, long contentSize, string method){
		WWWForm form = new WWWForm();

		// The "r" format gives an RFC 1123 GMT date. The same string is sent as Date so it matches
		// the signed text.
		string strdate = DateTime.UtcNow.ToString ("r");
		// The signed text is method, path, date, size and the password's MD5, all joined by '&'.
		string signature = Md5Sum (method + "&" + path + "&" + strdate + "&" + contentSize + "&" + Md5Sum (password));
		Debug.Log (method + "&" + path + "&" + strdate + "&" + contentSize);
		
		// This form carries no "UpYun " prefix and uses uppercase hex, unlike the header version.
		form.AddField ("Authorization", operatorName + ":" + signature);
		form.AddField ("Date", strdate);

		return form;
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
		return sb.ToString();
	}
}
