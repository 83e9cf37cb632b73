/*
 * Keeps a configuration string as a dictionary of two-character keys and their values, split on
 * unescaped '|', and reads values back as text or as non-negative integers. toString writes the
 * pairs back in the same form and escapes '|' inside values again. The static helpers unpack a
 * hidden configuration part. ExtractDirectX checks a three-character prefix and two check
 * characters made by Base64Checkdigit. DecryptSimple64 then turns the rest from Base64 into bytes
 * and undoes the per-character XOR that CryptSimple applies with the scrypt key.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Collections.Generic;


namespace Pribevio.BarcodeGenerator {
public class  CiBarcodeTextSpec : IDisposable {
    public Dictionary<string, string> dict;
    /// <summary>
    /// A character's index in this string is its value in Base64Checkdigit. A character that is not
    /// in the string counts as -1.
    /// </summary>
    public static string b64_map = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=";
    public static string scrypt = "CIPHER_KEY_PLACEHOLDER";

    public CiBarcodeTextSpec()  {
            dict=new Dictionary<string, string>();
            return;
    }

    public CiBarcodeTextSpec(string sin){
            dict=new Dictionary<string, string>();
            Parse(sin);
            return;
     }

    private void destruct(){
        if (dict is IDisposable)
            (dict as IDisposable).Dispose();
    }

    internal bool IsPresent(string key){
        return (dict.ContainsKey(key));
    }
    
    /// <summary>
    /// Returns false when a pair could not be added, which happens for a repeated key; the first
    /// value stays. Pieces shorter than two characters after trimming are skipped. Example:
    /// 'SY1D|MW2|MW3' stores SY=1D and MW=2 and returns false.
    /// </summary>
    internal bool  Parse(string sin) {
        int i;
        string nval;
        string[] parts;
        char[] splitchar = {'|'};

        bool ret = true;
        // Escaped pipes are swapped for char 255 before the split, so they stay inside their
        // value. Each piece swaps them back to '|'.
        string p = sin.Replace("\\|",Convert.ToString(Convert.ToChar(255)));
        parts = p.Split(splitchar);
        for(i=0; i < parts.Length ;i++) {
            nval = parts[i].Replace((Convert.ToString(Convert.ToChar(255))),"|");
            nval = nval.Trim();
            if ( nval.Length<2 ){
                continue;
            }else{
                try {
                    // The first two characters are the key and the rest is the value: 'DX300'
                    // gives key DX and value 300.
                    dict.Add(getKey(nval), getValue(nval));
                } catch (Exception) {
                    ret=false;
                }
            }
        }
        return ret;
    }
    
    internal string getKey(string sIn)  {
        if (sIn.Length < 2)  {return "";}
        return sIn.Substring(0, 2);
    }
    
    internal string getValue(string sIn)  {
        if (sIn.Length < 2)  {return "";}
        return sIn.Substring(2);
    }
    
    public string getDictValue(string sKey)  {
        try  {
            if(dict.ContainsKey(sKey)){
                return dict[sKey];
            }
            return "";
        } catch (Exception) {
            return "";
        }
    }
    
    /// <summary>
    /// Only an all-digit value converts. So '-5', '12a' and an absent key give dflt. A value too
    /// large for Int32 also gives dflt, because the exception from Convert.ToInt32 is caught.
    /// Example: '0300' gives 300.
    /// </summary>
    public int getDictValueInt(string sKey, int dflt)  {
        string result;
        int i;
        int ret;

        result = getDictValue(sKey);
        if (result == "")  { return dflt ;}
        for (i = 0; i < result.Length ;i++){
            if (Char.IsDigit (result[i]) == false){
            break;
            }
        }
        if (i != result.Length ){ return dflt; }
        try  {
            if (result == "")  { return dflt ;}
            ret = Convert.ToInt32(result);
            return ret;
        } catch (Exception) {
            return dflt;
        }
    }

    public string toString() {
        string valStr, retstr;
        retstr = "";
        valStr = "|";

        foreach (KeyValuePair<string, string> kvp in dict)
        {
                // Pairs come out in the dictionary's enumeration order. Each pair ends with '|',
                // so the output has a trailing separator.
                retstr +=  kvp.Key  + kvp.Value.Replace(valStr, "\\|") + valStr;
        }
        return retstr;
    }
    
    /// <summary>
    /// Each character is XORed with the matching key character minus 128, and only the low eight
    /// bits are kept; the key repeats from its start. Example: plain 'A' (65) with key 'a' (97)
    /// gives -31, masked to 225, and 225 XOR 65 = 160. An empty key throws on the first character.
    /// </summary>
    public static string CryptSimple(string strPlainText,string strCipherKey){
        int j;
        int tmp_int;
        int i;
        int tmp_ans;
        string strCipherText=""; 

        j = 0;
        for(i=0; i< strPlainText.Length; i++){
            tmp_int = Convert.ToInt32(strPlainText[i]);
            tmp_ans = (( Convert.ToInt32(strCipherKey[j]) - 128)  ^  tmp_int) & 0xff;
            strCipherText += Convert.ToChar(tmp_ans); 
            j++;
            if ( j >= strCipherKey.Length ){
                j = 0;
            }
        }
        return strCipherText ;
    }

    /// <summary>
    /// Uses the same XOR as CryptSimple, which undoes itself, on the bytes decoded from Base64.
    /// Each byte becomes one character from 0 to 255. Text that is not valid Base64 throws
    /// FormatException.
    /// </summary>
    public static string DecryptSimple64(string sCrypted,string strCipherKey){  
        int j;
        int tmp_int;
        int i;
        int tmp_ans;
        string strPlainText = "";
        string strCipherText;

        byte[] b_ret = Convert.FromBase64String(sCrypted);

        for(i = 0 ; i < b_ret.Length; i++){
            strPlainText = strPlainText + (Convert.ToChar(b_ret[i])); 
        }

        strCipherText = "";
        j = 0;
        for(i=0; i < strPlainText.Length; i++){
            tmp_int = Convert.ToInt32(strPlainText[i]);
            tmp_ans = (( Convert.ToInt32(strCipherKey[j]) - 128 ) ^ tmp_int) & 0xff ;
            strCipherText += ((Convert.ToChar(tmp_ans)).ToString()); 
            j++;
            if ( j >= strCipherKey.Length ){
                j = 0;
            }
        }

        return strCipherText;
    }

    /// <summary>
    /// Weights run from 1 up to step and then start again at 1. The weighted sum modulo 64 picks
    /// the check character from b64_map. Example: 'AB' with step 20 gives 0*1 + 1*2 = 2, so the
    /// result is 'C'.
    /// </summary>
    public static sbyte Base64Checkdigit(string sIn, int step) {
        int i;
        int checksum;
        int pos;

        checksum = 0;
        pos = 1;
        for (i = 0; i < sIn.Length ;i++){
            checksum = (b64_map.IndexOf(sIn[i]) * pos)+ checksum ;
            pos = pos + 1;
            if (pos > step){
                pos = 1;
            }
        }

        i = checksum % 64;
        return (sbyte)(b64_map[i]);
    }

    /// <summary>
    /// Layout: the prefix, a check character at index 3, another at index 4, then the Base64
    /// payload from index 5. An empty result means the text is not such a part.
    /// </summary>
    public static string ExtractDirectX(string sIn) {
        string outfs, insdata ;
        sbyte findCheckSum, mysum ;
        string retns ;
        retns = "";

        if (sIn.StartsWith("yQx") == false)
        {
            return retns;
        }

        insdata = sIn.Substring(5);
        findCheckSum = Base64Checkdigit(insdata, 20);
        if (findCheckSum != sIn[4])
        {
            return retns;
        }
        // Index 4 checks the payload alone with weights up to 20. Index 3 checks index 4 plus the
        // payload with weights up to 15, so it also covers the first check character.
        insdata = sIn.Substring(4);
        mysum = Base64Checkdigit(insdata, 15);
        if (mysum != sIn[3])
        {
            return retns;
        }
        insdata = sIn.Substring(5);
        outfs = DecryptSimple64(insdata, scrypt);
        retns = outfs;
        return retns;
    }

    protected virtual void Dispose(bool disposing)  {
        if( disposing ){
            if (dict is System.IDisposable)
                (dict as System.IDisposable).Dispose();
        }
    }

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

}
}
