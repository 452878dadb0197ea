/*
 * Validates a licence key against a MAC address and a product number. CheckLicence strips the
 * key's dashes and passes the rest to Decrypt. Decrypt maps each character to a 6-bit value
 * (DecBalance), looks it up in the 8x8 Dec table and XORs in an MD5 hash of the passphrase, giving
 * 16 bytes. CheckLicence then checks, in order, a marker byte, a bit count, the MAC in bytes 0–5,
 * the date in bytes 10–13 and a product bit in byte 6 or 7. The constructor fills Dec, which
 * Decrypt needs. GetMACAddress produces a MAC in the same dash format that CheckLicence compares
 * against.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Net.NetworkInformation;

namespace Weltera.Activation
{
    public  class Activate
    {
        /// <summary>
        /// Hashed with MD5 in Decrypt, and the hash bytes are XORed into the decoded data, so
        /// changing this text changes how every key decodes.
        /// </summary>
        private const string keyword = "LICENCE_PASSPHRASE_PLACEHOLDER";

        private static string RegKeyPath = "software\\Weltera";
        /// <summary>
        /// Set from the key's date once the key passes the marker and MAC checks and the date
        /// parses, even if the date is later found expired; otherwise stays at construction-day's
        /// date.
        /// </summary>
        public DateTime validDate
        {
            get { return _validDate; }
        }
        private DateTime _validDate = DateTime.Today;
        /// <summary>
        /// The key's date must be strictly later than this, which is the date on which the instance
        /// was built.
        /// </summary>
        private DateTime ExpiredDate = DateTime.Today;
        /// <summary>
        /// Indexed as Dec[v / 8, v % 8] for a 6-bit value v from DecBalance, so all 64 cells are
        /// reachable.
        /// </summary>
        private byte[,] Dec;
        public Activate()
        {
            DecBox();
        }
        /// <summary>
        /// Key must be non-null; IsValidLicence guards that, EnterLicence does not. Every failure
        /// returns false after a message to printeOut.
        /// </summary>
        private bool CheckLicence(string Key, string mACAddress, int ProID)
        {
            string InPut = Key;
            // Length is counted before dashes are removed.
            if (InPut.Length != 27)
            {
                printeOut("Licence key length too small or large");
                return false;
            }

            byte[] Productdata;
            // The all-zero address, which GetMACAddress returns when it finds nothing, skips every
            // check and reaches the final return false.
            if (mACAddress != "00-00-00-00-00-00")
            {
                // Only the "XX-XX-XX-XX-XX-XX" form has 17 characters, which the hex comparison
                // below needs.
                if (mACAddress.Length != 17)
                {
                    printeOut("Cannot send ARP request");
                    return false;
                }

                // Pieces are trimmed and rejoined without dashes; Decrypt reads indexes up to 21,
                // so fewer than 22 remaining characters make it throw.
                string[] d = InPut.Split('-');
                InPut = "";
                for (int i = 0; i < d.Length; i++)
                    InPut += d[i].Trim();
                try
                {
                    // Decrypt throws on a character outside its alphabet, a checksum mismatch or a
                    // too-short string; all become "Invalid licence Key".
                    Productdata = Decrypt(InPut,keyword,true);
                }
                catch
                {
                    printeOut("Invalid licence Key");
                    return false;
                }
                // Counts set bits in the low 7 bits of bytes 0–14 (bit 7 is ignored); the count
                // must equal byte 15. Example: 0xAA contributes only 0101010, i.e. 3.
                int DelBit = 0;
                int BitValue = 0;
                int BitVal = 0;
                for (int i = 0; i < 15; i++)
                {
                    BitVal = Productdata[i];
                    for (int j = 0; j < 7; j++)
                    {
                        BitValue = BitVal & 1;
                        if (BitValue == 1)
                            DelBit++;
                        BitVal = BitVal >> 1;
                    }
                }
                // Byte 14 is a fixed marker that every valid key must decode to.
                if (Productdata[14] != 0xAA || DelBit != Productdata[15])
                {
                    printeOut("Invalid licence Key");
                    return false;
                }
            

                string HexInput = string.Empty;
                string strHex = string.Empty; 
                string strDate = string.Empty;
               
                // Builds "0A-1B-..." from bytes 0–5: uppercase hex, zero-padded to two digits,
                // with a dash before every byte after the first. The comparison ignores case.
                for (int i = 0; i < 6; i++)
                {
                    if (Productdata[i].ToString("X").Length == 1)
                        strHex += "0";
                    HexInput = HexInput + strHex + Productdata[i].ToString("X");
                    strHex = "-";
                }
                if (HexInput.ToLower() != mACAddress.ToLower())
                { 
                    printeOut("Mac addess is Invalid"); 
                    return false; 
                }

                // Bytes 10–13 each become two digits, joined as "{10}{11}-{12}-{13}"; for example,
                // 20, 30, 6 and 15 give "2030-06-15", which is parsed using the current culture.
                for (int i = 0; i < 4; i++)
                {
                    strDate += string.Format("{0:00}", Convert.ToUInt32(Productdata[i + 10]));
                    if (i > 0 && i<3)
                        strDate += "-";
                }

                DateTime ValDate;
                try
                {
                    ValDate = Convert.ToDateTime(strDate);
                    _validDate = ValDate;
                }
                catch
                {
                    printeOut("Invalid licence Key"); 
                    return false;
                }


                // Accepted dates lie strictly between ExpiredDate and 2070-01-01.
                if (ValDate > ExpiredDate && ValDate<Convert.ToDateTime("2070-01-01"))
                {
                  

                    // Products 0–7 use bit ProID of byte 6, and products 8–15 use bit ProID-8 of
                    // byte 7. For example, ProID 10 tests byte 7 with mask 0x04. A ProID of 16 or
                    // more gives a mask above 0xFF, which no byte matches, so access is denied.
                    int bit =6;
                    if (ProID >= 8)
                    {
                        ProID = ProID - 8;
                        bit = 7;
                    }
                  
                    int val =1;
                    val = val << ProID;
                    if ((Productdata[bit] & val) != val)
                    {
                        printeOut("Access Denied, No Licenced software");
                        return false;
                    }

                    return true;
                }
                else
                {
                    printeOut("Date Expired");
                    return false;
                }
            }
            return false;
        }
        /// <summary>
        /// Maps '0'-'9' to 0–9, '?' through 'Z' to 10–37 and 'a'-'z' to 38–63, giving the 6-bit
        /// indexes used with Dec; any other byte throws.
        /// </summary>
        private byte DecBalance(byte data)
        {
            if (data > 47 && data < 58)
            {
                data = Convert.ToByte(data - 48);
                return data;
            }
            if (data > 62 && data < 91)
            {
                data = Convert.ToByte(data - 53);
                return data;
            }
            if (data > 96 && data < 123)
            {
                data = Convert.ToByte(data - 59);
                return data;
            }
            throw new Exception("Not allowed char");
        }
        /// <summary>
        /// Must run before Decrypt, which indexes Dec without checking it.
        /// </summary>
        private void DecBox()
        {
            Dec = new byte[,]  { 
            {2,32,26,46,56,41,38,60},
            {3,63,17,57,5,61,39,55},
            {40,50,44,31,27,18,35,29},
            {33,24,34,36,10,59,43,47},
            {19,37,53,9,42,22,4,45},
            {14,54,62,6,25,0,15,13},
            {51,12,20,16,49,11,23,8},
            {30,	1	,21,	28,	58,	7,	52,	48}
            };

        }
        /// <summary>
        /// Decodes the dash-free key text into 16 bytes. Positions 0–15 carry the low 6 bits of
        /// each byte, positions 16–19 and 20 carry their top 2 bits, and position 21 holds a
        /// checksum.
        /// </summary>
        private byte[] Decrypt(string InPut, string key, bool useHashing)
        {
            byte[] keyArray = new byte[4];
            byte[] Realresults = new byte[16];
            byte[] keyArrays;


            if (useHashing)
            {
                // MD5 gives exactly 16 bytes, matching the 16 output bytes XORed below.
                keyArrays = (new MD5CryptoServiceProvider()).ComputeHash(UTF8Encoding.UTF8.GetBytes(key));
            }
            else
            {
  
                // The unhashed key is used byte-for-byte, so it must supply 16 bytes.
                if (key.Length != 16)
                {
                    throw new Exception("Key Lenght must be 16");
                }
                keyArrays = UTF8Encoding.UTF8.GetBytes(key); 
            }
            byte[] results = UTF8Encoding.UTF8.GetBytes(InPut);

            // Swaps five fixed pairs of positions before any position is read; every later step
            // addresses positions after these swaps.
            byte data = results[18];
            results[18] = results[13];
            results[13] = data;

            data = results[7];
            results[7] = results[12];
            results[12] = data;

            data = results[2];
            results[2] = results[21];
            results[21] = data;

            data = results[11];
            results[11] = results[20];
            results[20] = data;

            data = results[15];
            results[15] = results[19];
            results[19] = data;
    
            // Position 21 is decoded first because its low nibble is the checksum and its bits 4–5
            // feed position 20.
            results[21]= DecBalance(results[21]);
            int y=results[21] / 8;
            int z = results[21] % 8;
            results[21] =  Convert.ToByte(Dec[y,z]);
      
            
            // XORs the character codes at index 0 through the second-to-last index (positions 0–20
            // for 22 characters), then folds the high nibble into the low one. For example, 0x5C
            // gives 0x5 ^ 0xC = 0x9, which must equal position 21's low nibble.
            data=results[0];

            for (int x = 1; x < results.Length-1; x++)
            {
                byte y1=results[x];
                    data = Convert.ToByte(y1 ^ data);
            }

            if (Convert.ToByte(((data >> 4) ^ data) & 0x0F) != (results[21] & 0x0F))
            {
                throw new Exception("Wrong input");  
            }
               

            // Bits 4–5 of position 21 become the top two bits over position 20's 6-bit Dec value.
            // For example, 2 and 13 give 2*64+13 = 141.
            byte value = Convert.ToByte((results[21] >> 4)&0x03);
            results[20] = DecBalance(results[20]);

            y = results[20] / 8;
            z = results[20] % 8;
            data = Convert.ToByte(value * 64 + Dec[y, z]);
            // That byte's four 2-bit pairs, lowest first, become the top bits of positions 16–19.
            // Each result is XORed with hash bytes 0, 4, 8 and 12 to give keyArray.
            for (int x = 0; x < 4; x++)
            {
                value = Convert.ToByte((data >> (x * 2)) & 0x03);
                results[16 + x] = DecBalance(results[16 + x]);

                y = results[16 + x] / 8;
                z = results[16 + x] % 8;
                keyArray[x] = Convert.ToByte(value * 64 + Dec[y, z]);
                keyArray[x] = Convert.ToByte(keyArray[x] ^ keyArrays[x * 4]);
            }

            // Each output byte takes its top 2 bits from keyArray[x / 4], pair x % 4 (for x=5 that
            // is bits 2–3 of keyArray[1]), and its low 6 bits from Dec. It is then XORed with hash
            // byte x.
            for (int x = 0; x < Realresults.Length; x++)
            {

                value = Convert.ToByte((keyArray[x / 4] >> (x % 4) * 2) & 0x03);
                results[x] = DecBalance(results[x]);
                y = results[x] / 8;
                z = results[x] % 8;
                Realresults[x] = Convert.ToByte(value * 64 + Dec[y, z]);
                Realresults[x] = Convert.ToByte(Realresults[x] ^ keyArrays[x]);
            }

            // Backward chain from index 14 to 0: each byte is XORed with the byte just produced
            // above it, seeded with byte 15 ^ 0xAA; byte 15 itself is left unchanged.
            data = Convert.ToByte(Realresults[15] ^ 0xAA );
            for (int x = Realresults.Length - 2; x >= 0; x--)
            {
                Realresults[x] = Convert.ToByte(Realresults[x] ^ data);
                data = Realresults[x];
            }

            // Forward chain over indexes 0–14, seeded with byte 15 and XORing each byte with the
            // previous result; it runs after the backward chain.
            data = Realresults[15];
            for (int x = 0; x < Realresults.Length - 1; x++)
            {
                Realresults[x] = Convert.ToByte(Realresults[x] ^ data);
                data = Realresults[x];
            }
            
            return Realresults;
        }
        /// <summary>
        /// Passes straight to CheckLicence without the null or empty check that IsValidLicence
        /// applies.
        /// </summary>
        public virtual bool EnterLicence(string key, string macid, int ProID)
        {
            bool val = CheckLicence(key, macid, ProID);
            return val;
        }
        /// <summary>
        /// Returns the first interface address that formats to 17 characters and is not all zeros.
        /// Otherwise it returns whatever the last interface produced, or the all-zero default when
        /// there are no interfaces or enumeration throws before any assignment.
        /// </summary>
        public string GetMACAddress()
        {
            string macAddresses = "00-00-00-00-00-00";
            try
            {
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    IPInterfaceProperties properties = nic.GetIPProperties();
                    macAddresses = nic.GetPhysicalAddress().ToString();
                    macAddresses = MacConvert(macAddresses);
                    if (macAddresses.Length == 17 && macAddresses != "00-00-00-00-00-00")
                        return macAddresses;
                }

            }
            catch
            {
            }


            return macAddresses;

        }
        /// <summary>
        /// A null or empty key returns false before decoding is attempted.
        /// </summary>
        public bool IsValidLicence(string key, string macid, int ProID)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            bool result = CheckLicence(key.ToString(), macid, ProID);

            return result;
        }
        /// <summary>
        /// Turns 12 characters such as "001A2B3C4D5E" into "00-1A-2B-3C-4D-5E". Input shorter than
        /// 12 makes Substring throw and is returned unchanged; characters beyond 12 are dropped.
        /// </summary>
        private string MacConvert(string sMacAddress)
        {
            string sMac;
            try
            {
                string strDisplay = "{0}-{1}-{2}-{3}-{4}-{5}";
                sMac = string.Format(strDisplay, sMacAddress.Substring(0, 2), sMacAddress.Substring(2, 2), sMacAddress.Substring(4, 2), sMacAddress.Substring(6, 2), sMacAddress.Substring(8, 2), sMacAddress.Substring(10, 2));
            }
            catch
            {
                sMac = sMacAddress;
            }
            return sMac;
        }
        /// <summary>
        /// Receives every failure message from CheckLicence; its body is empty.
        /// </summary>
        private void printeOut(string txt)
        {
        }

    }
}
