using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using PelneLia.Server;
using SmartCard.Runtime.Remoting.Channels.APDU;

namespace PelneLia.Client
{
    public class ClientApp
    {
        /// <summary>
        /// Byte lengths of the last parsed operands. Being static, they are shared by every
        /// ClientApp instance and overwritten by each operation.
        /// </summary>
        public static int a_length;
        /// <summary>
        /// Set as a side effect of String2Arr and String2ArrReverse.
        /// </summary>
        public static int length;
        public static int b_length;
        public static int m_length;
        // url for iinvoking apdu channel
        const string URL = "apdu://selfdiscover/EncryptionSinkService.uri";
        private Service cardServer;                                     // remote object tham wi wish to call
        private APDUClientChannel channel = new APDUClientChannel();    // client's channel
        
        // key size
        static private int RSAsize = 1024;

        // methods for determining bit-size of input 
        public int getA_length() { return (a_length * 8); }
        public int getB_length() { return (b_length * 8); }
        public int getM_length() { return (m_length * 8); }

        // remote method accessors
        private void setService(Service cardServer) { this.cardServer = cardServer; }
        private Service getService() { return cardServer; }

        private void setChannel(APDUClientChannel channel) { this.channel = channel; }
        private APDUClientChannel getChannel() { return channel; }


        /**************************************************************************************************
           Section for connection with Javacard server                                                    *
        **************************************************************************************************/
        
        
        // creating channel and connection to the Javacard app on the card
        private void Inicializace()
        {
            // Each operation registers a fresh channel and must release it through UkonciSpojeni
            // before the next one registers again.
            setChannel(new APDUClientChannel());
            ChannelServices.RegisterChannel(getChannel(), false);
            // GetObject only builds a proxy. The card is first contacted by the first method call,
            // which sits inside the caller's try.
            setService((Service)Activator.GetObject(typeof(Service), URL)); 
            
        }

        // unregisteration of channel
        private void UkonciSpojeni()
        {
            // A failed operation calls this again from its catch, after the channel may already
            // have been released, so only a channel still registered is released.
            if (ChannelServices.GetChannel(getChannel().ChannelName) == getChannel())
                ChannelServices.UnregisterChannel(getChannel());
        } 

        /*
         Computing addition a + b mod mod
         */
        public string FastAdd(string a, string b, string modulus) 
        {
            // from string input to byte-array input and modification by a_length, b_length and m_length bit-size. (It must be reversed because of BigInteger structure)
            byte[] a_I = String2ArrReverse(a);
            // length is the byte count set by String2ArrReverse. The report shows it times 8, so a
            // 3-byte value is reported as 24 bits even if fewer bits are set.
            a_length = length;                                             // a_length of a_I byte array after trimming zerros
            Array.Reverse(a_I);                                             // reversion
             
            byte[] b_I = String2ArrReverse(b);
            b_length = length;                                              // a_length of b_I byte array after trimming zerros
            Array.Reverse(b_I);                                             // reversion

            byte[] modulus_I = String2ArrReverse(modulus);
            m_length = length;                                              // a_length of modulus byte array
            Array.Reverse(modulus_I);                                       // reversion

            // method ArrAddSimple called on card, return result of addition and modulo operation a + b mod modulus
            byte[] dec;
            byte[] ver;
            Inicializace();
            try
            {
                // The channel is released as soon as the card has answered; the reduction and
                // verification below are local.
                dec = getService().ArrAddSimple(a_I, b_I, modulus_I);
                UkonciSpojeni();

                // The card result is reduced by modulus here, so it can be compared with the
                // verification value.
                dec = Modulo(dec, modulus_I);                                    // modulo operation of the input and modulus
                ver = OvereniAdd(a_I, b_I, modulus_I);                           // result verification in .NET

                // return result in string decimal format or exception message on stream and card fail
                return ("Addition on card a + b:\r\n" + Arr2String(dec) + 
                    "\r\n\r\na + b (verification eq):\r\n" + Arr2String(ver)  
                    + "\r\n\r\nbit-lengths: a= "+ (a_length * 8) +" bits,  b= "
                    + (b_length * 8) +" bits,  mod= "+ (m_length * 8) +" bits \r\n\r\n");         // length of verification and the output has to be same
            }
            catch
            {

                UkonciSpojeni();
                return ("Smart card/card reader exception, please check the connection of smart card and card reader.");
            }
        }

        /*
         * Computing a ^ e mod n on the card, p ^ e mod n, with verification in .NET.
         */
        public string FastPower(string input, string e, string modulus)
        {
            // from string input to byte-array input and modification by a_length, b_length and m_length bit-size. (It must be reversed because of BigInteger structure)
            byte[] p = String2ArrReverse(e);
            b_length = length;                                              // exponent e bit-size
            Array.Reverse(p);                                               // reversion

            byte[] n = String2ArrReverse(modulus);          
            m_length = length;                                              // modulus bit-size     
            Array.Reverse(n);                                               // reversion

            byte[] a = String2ArrReverse(input);
            a_length = length;                                              // input bit-size
            Array.Reverse(a);                                               // reversion

            // method Power called on card, return result of expression a ^ e mod modulus
            byte[] dec;
            byte[] ver; 
            
            Inicializace();
            try
            {
                dec = getService().Power(a, p, n);
                UkonciSpojeni();
                ver = OvereniEx(a, p, n);                     // verification, result of a ^ e mod n at the .NET

                // return result in string decimal format or exception message on stream and card fail
                return ("a^b mod n on card:\r\n" + Arr2String(dec) + 
                    "\r\n\r\na^b mod n (verification eq):\r\n" + Arr2String(ver) 
                    + "\r\n\r\nbit-lengths: p= " + (a_length * 8) + " bits,  e= " + (b_length * 8) 
                    + " bits,  mod= " + (m_length * 8) + " bits \r\n\r\n");
            }
            catch
            {
                UkonciSpojeni();
                return ("Smart card/card reader exception, please check the connection of smart card and card reader.");
            }
        }

        /**********************************************************************************
                Section for main algorithms
         **********************************************************************************/

        /*
         Start point for multiplication a x b mod n, Multiply called on the card
         */
        public string FastMulti(string a, string b, string modulus)
        {
            // from string input to byte-array input and modification by a_length, b_length and m_length bit-size. (It must be reversed because of BigInteger structure)
            byte[] a_I = String2ArrReverse(a);
            a_length = length;                                              // a_length of a_I byte array after trimming zerros
            Array.Reverse(a_I);                                             // reversion

            byte[] modulus_I = String2ArrReverse(modulus);
            m_length = length;                                              // a_length of modulus byte array            
            Array.Reverse(modulus_I);                                       // reversion          

            byte[] b_I = String2ArrReverse(b);
            b_length = length;                                              // a_length of b_I byte array after trimming zerros
            Array.Reverse(b_I);                                             // reversion

            // method Multiply called on card                 
            byte[] dec;
            byte[] ver;          
            
            Inicializace();
            try
            {
                // Unlike the other operations, this card result is shown without a local Modulo.
                dec = getService().Multiply(a_I, b_I, modulus_I);
                UkonciSpojeni();

                ver = OvereniMul(a_I, b_I, modulus_I);
                
                // return result for RSA multiplication := a x b mod n, in decimal format
                return ("RSA tunel card a x b mod n:\r\n" + Arr2String(dec) + 
                    "\r\n\r\na x b mod n (verification eq):\r\n" + Arr2String(ver) 
                    + "\r\n\r\nbit-lengths: a= " + (a_length * 8) + " bits,  b= " + (b_length * 8) + " bits,  mod= " + (m_length * 8) + " bits \r\n\r\n");                  
            }
            catch
            {
               UkonciSpojeni();
               return ("Smart card/card reader exception, please check the connection of smart card and card reader.");
            }            

        }

        public static void Main()
        {}

       


        #region Simple Addition
        /***************************************************************************************
                               ARRADDSIMPLE
               Implementation of addition a + b mod mod with/with out carryover.
         ***************************************************************************************/
        public static byte[] ArrAddSimple(byte[] a, byte[] b, byte[] modulus)
        {
            // Arrays are big-endian, with the least significant byte at index RSAsize/8 - 1 = 127,
            // so a and b must each hold at least 128 bytes.
            byte[] res = new byte[RSAsize / 8];
            int[] carry = new int[2];

            // sequential from LSB to MSB byte MC algorithm
            for (int i = (RSAsize / 8) - 1; i >= 0; i--)
            {
                // carry[i % 2] is the carry into byte i and carry[(i+1) % 2] receives the carry
                // out. Since (i-1) % 2 == (i+1) % 2, the out slot is the next byte's in slot, and
                // the sum below reads only the in slot. Example: 200 + 100 + 0 = 300 sets carry 1
                // and stores 44.
                carry[(i+1) % 2] = (a[i] + b[i] + carry[i % 2]) > 255 ? 1 : 0;      // alternating while loop with computed carry, if result is 1, carry for next round;
                res[i] = (byte)((a[i] + b[i] + carry[i % 2]) % 256);                // results 
            }
            
            // carryover addition (ripple carry adder)
            while (carry[1] == 1)  
            {
                // After the loop the carry out of byte 0 sits in carry[1]. A 1 there means the sum
                // passed 1024 bits, so modulus is taken off 2^1024 + res: res - modulus wraps
                // below zero and uses up the carry when res < modulus, else the carry stays.
                carry[1] = UrciVetsiInt(res, modulus) ? 1 : 0;
                res = ArrSubSimple(res, modulus, new byte[RSAsize / 8]);
            }

            return res;
        }
#endregion

#region Addition Traditional
        /*************************************************************************************
                         ADDITION from Lecture, for general a_length(not in use)  
         **************************************************************************************/
        public static byte[] ArrAddObecne(byte[] a, byte[] b)
        {
            // Both arrays are indexed up to the longer length, so they must be the same length.
            // The carry out of byte 0 is dropped, so the result keeps that length.
            int maxLenght;

            byte r = 0;

            // maximum byte length, class variable
            if (a.Length > b.Length)
                maxLenght = a.Length;
            else
                maxLenght = b.Length;

            // result variable
            byte[] res = new byte[maxLenght];

            // Sequential addition byte-by-byte with r carry if necessarily
            for (int i = (res.Length - 1); i >= 0; i--)
            {
                res[i] = Convert.ToByte((a[i] + b[i] + r) % 256);       // adding a + b with returning byte carry overflow
                if ((a[i] + b[i] + r) > 255)                            // if result is greather than 255, carry for next round
                    r = 1;
                else
                    r = 0;
            }
            return res;
        }
        #endregion

#region Bit per bit MC algorithm
        /***************************************************************************************
                                        Simple multiplication a x b 
        ***************************************************************************************/
        public static byte[] ArrMultiSimple(byte[] a, byte[] b)
        {
            byte[] res = new byte[2 * RSAsize / 8];     // 2 * 1024/8 == 256, byte array result variable

            for (int ix = RSAsize/8 - 1; ix >= 0; ix--)       // second input
            {
                int carry = 0;

                for (int iy = RSAsize / 8 - 1; iy >= 0; iy--)   // first input
                {
                    int mult = a[ix] * b[iy] + res[ix + iy + 1] + carry;    // partial computation

                    res[ix + iy + 1] = (byte)(mult & 255);                  // result, lower 8bits
                    carry = mult >> 8;                                      // remaining higher bits
                }

                if (carry != 0)
                {
                    res[ix] = (byte)carry;
                }
            }

            return res;                                 // return byte[] result = a x y
        }
#endregion

        /*************************************************************************************
                               MULTIPLICATION GENERAL
         **************************************************************************************/
        public static byte[] ArrMultiObecne(byte[] a, byte[] b)
        {
            // An n-byte by m-byte product needs at most n + m bytes, for example 0xFF * 0xFF =
            // 0xFE01. In big-endian order, a[ix] * b[iy] lands at res[ix + iy + 1].
            byte[] res = new byte[a.Length + b.Length];

            for (int ix = a.Length - 1; ix >= 0; ix--)       // second input
            {
                int carry = 0;

                for (int iy = b.Length - 1; iy >= 0; iy--)   // first input
                {
                    // mult is at most 255 * 255 + 255 + 255 = 65535, so carry after >> 8 never
                    // exceeds 255.
                    int mult = a[ix] * b[iy] + res[ix + iy + 1] + carry;    // partial computation

                    res[ix + iy + 1] = (byte)(mult & 255);                  // result, lower 8bits
                    carry = mult >> 8;                                      // remaining higher bits
                }

                if (carry != 0)
                {
                    res[ix] = (byte)carry;
                }
            }

            return res;                                 // return byte[] result = a x y
        }

#region Multiplication of byte[] a,b - Optimized
        /*************************************************************************************
                               MULTIPLICATION GENERAL OPTIMIZED
       
         **************************************************************************************/
        public static byte[] ArrMultiObecneOpt(byte[] a, byte[] b)
        {
            byte[] red_a = RedukceByteArr(a);
            byte[] red_b = RedukceByteArr(b);
            int i = red_a.Length;
            int j = red_b.Length;

            byte[] res = new byte[a.Length + b.Length];

            for (int ix = a.Length-1; ix >= a.Length-i; ix--)       // second input
            {
                int carry = 0;

                for (int iy = b.Length-1; iy >= b.Length-j; iy--)   // first input
                {
                    int mult = a[ix] * b[iy] + res[ix + iy + 1] + carry;    // partial computation

                    res[ix + iy + 1] = (byte)(mult & 255);                  // result, lower 8bits
                    carry = mult >> 8;                                      // remaining higher bits
                }

                if (carry != 0)
                {
                    res[ix] = (byte)carry;
                }
            }

            return res;                                 // return byte[] result = a x y
        }

        #endregion

        /*************************************************************************************
                              MULTIPLICATION GENERAL OPTIMIZED
       
         **************************************************************************************/
        public static byte[] ArrMultiObecneOpt2(byte[] a, byte[] b)
        {
            // Same schoolbook loop as ArrMultiObecne.
            byte[] res = new byte[a.Length + b.Length];

            for (int ix = a.Length - 1; ix >= 0; ix--)       // second input
            {
                int carry = 0;

                for (int iy = b.Length - 1; iy >= 0; iy--)   // first input
                {
                    int mult = a[ix] * b[iy] + res[ix + iy + 1] + carry;    // partial computation

                    res[ix + iy + 1] = (byte)(mult & 255);                  // result, lower 8bits
                    carry = mult >> 8;                                      // remaining higher bits
                }

                if (carry != 0)
                {
                    res[ix] = (byte)carry;
                }
            }

            return res;                                 // return byte[] result = a x y
        }

        /*
         * Client's wrap method for substraction a - b mod modulus on the card.
         */ 
        public string VypoctiOdcitani(string a, string b, string modulus)
        {
            // from string input to byte-array input and modification by a_length, b_length and m_length bit-size. (It must be reversed because of BigInteger structure)
            byte[] a_I = String2ArrReverse(a);
            a_length = length;                                              // a_length of a_I byte array after trimming zerros
            Array.Reverse(a_I);                                             // reversion

            byte[] modulus_I = String2ArrReverse(modulus);
            m_length = length;                                              // a_length of modulus byte array            
            Array.Reverse(modulus_I);                                       // reversion                    

            byte[] b_I = String2ArrReverse(b);
            b_length = length;                                              // a_length of b_I byte array after trimming zerros
            Array.Reverse(b_I);                                             // reversion

            // method ArrSubSimple called on card                 
            byte[] dec;
            byte[] ver;          
            

            // connection to the card
            Inicializace();
            try
            {
                dec = getService().ArrSubSimple(a_I, b_I, modulus_I);
                dec = Modulo(dec, modulus_I);
                UkonciSpojeni();

                ver = OvereniSub(a_I, b_I, modulus_I);

                // return result for substraction := a - b mod n, in decimal format
                return ("Substraction on card a - b:\r\n" + Arr2String(dec) + 
                    "\r\n\r\na - b (verification eq):\r\n" + Arr2String(ver) 
                    + "\r\nbit-lengths: a= " + (a_length * 8) + " bits,  b= " + (b_length * 8) 
                    + " bits,  mod= " + (m_length * 8) + " bits \r\n\r\n\r\n");
            }
            catch
            {
               UkonciSpojeni();
               return ("Smart card/card reader exception, please check the connection of smart card and card reader.");
            }            
        }

#region Simple Substraction
        /***************************************************************************************
                               SIMPLE SUBSTRACTION
         ***************************************************************************************/
        public static byte[] ArrSubSimple(byte[] a, byte[] b, byte[] modulus)
        {
            byte[] res = new byte[RSAsize / 8];
            int[] carry = new int[2];

            // from LSB to MSB computing sequentially the result 
            for (int i = 0; i < (RSAsize / 8); i++)
            {
                // The scan starts at index 0, the most significant byte, and the first differing
                // byte decides whether a > b or a < b.
                if (a[i] > b[i])
                {
                    for (int j = (RSAsize / 8) - 1; j >= 0; j--)
                    {
                        // Borrow uses the same two-slot scheme as addition: carry[j % 2] is the
                        // borrow in and carry[(j+1) % 2] the borrow out. Example: 3 - 5 - 0 is
                        // negative, so the borrow is 1 and the byte becomes -2 + 256 = 254.
                        carry[(j + 1) % 2] = (a[j] - b[j] - carry[j % 2]) < 0 ? 1 : 0;
                        res[j] = (byte)((a[j] - b[j] - carry[j % 2] + 256 * carry[(j + 1) % 2]) % 256);
                    }
                    break;
                }
                else if (a[i] < b[i])
                {
                    // Here a < b, so the result is built as (modulus + a) - b: this pass adds and
                    // the next one subtracts.
                    for (int j = (RSAsize / 8) - 1; j >= 0; j--)
                    {
                        carry[(j + 1) % 2] = (modulus[j] + a[j] + carry[j % 2]) > 255 ? 1 : 0;
                        res[j] = (byte)((modulus[j] + a[j] + carry[j % 2]) % 256);
                    }

                    // The carry out of the addition is dropped, not borrowed below: the difference
                    // fits in 1024 bits, so working modulo 2^1024 gives it exactly.
                    carry[1] = 0;

                    for (int j = (RSAsize / 8) - 1; j >= 0; j--)
                    {
                        carry[(j + 1) % 2] = (res[j] - b[j] - carry[j % 2]) < 0 ? 1 : 0;
                        res[j] = (byte)((res[j] - b[j] - carry[j % 2] + 256 * carry[(j + 1) % 2]) % 256);
                    }
                    break;
                }

                // Reaching the last index with no differing byte means a == b, and the subtraction
                // yields all zeros.
                if (i == (RSAsize / 8) - 1)
                {
                    for (int j = (RSAsize / 8) - 1; j >= 0; j--)
                    {
                        carry[(j + 1) % 2] = (a[j] - b[j] - carry[j % 2]) < 0 ? 1 : 0;
                        res[j] = (byte)((a[j] - b[j] - carry[j % 2] + 256 * carry[(j + 1) % 2]) % 256);
                    }
                    break;
                }
            }

            return res;
        }
#endregion

#region Half Simple
        /*
            Computing HALF of the byte[] input bit-size
         */
        public static byte[] ArrHalfSimple(byte[] input, byte[] modulus)
        {
            // reducted length
            input = VyrovnaniByteArr(input, modulus.Length);
            // input now has modulus.Length bytes and its last byte is the least significant, so
            // that byte alone decides parity.
            int set_Array_length = input.Length;

            // if input is odd, modulus + input
            if (input[set_Array_length - 1] % 2 == 1)
            {
                // An odd value is made even by adding modulus, which holds only for an odd
                // modulus. ArrAddSimple indexes 128 bytes, so modulus.Length must be 128.
                input = ArrAddSimple(input, modulus, modulus);      // modulus + input
                
            }

            int[] carry = new int[2];
            
            // computing half and carry remaining bit per bit from left to the right
            for (int i = 0; i < set_Array_length; i++)
            {
                // This must run before the shift below, because it reads the original low bit of
                // input[i] and keeps it as 128 for byte i+1. Example: {0x03, 0x02} (770) becomes
                // {0x01, 0x81} (385).
                carry[(i + 1) % 2] = ((input[i] % 2) * 128);
                input[i] = (byte)((input[i] >> 1) + carry[i % 2]);
            }


            return input;
        }
#endregion

        
        /*
         * Computing a x b mod n on the card
         */
        public string VypoctiSoucin(string a, string b, string modulus)
        {
            // from string input to byte-array input and modification by a_length, b_length and m_length bit-size. (It must be reversed because of BigInteger structure)
            byte[] a_I = String2ArrReverse(a);
            a_length = length;                                              // a_length of a_I byte array after trimming zerros
            Array.Reverse(a_I);                                             // reversion

            byte[] modulus_I = String2ArrReverse(modulus);
            m_length = length;                                              // a_length of modulus byte array            
            Array.Reverse(modulus_I);                                       // reversion          

            byte[] b_I = String2ArrReverse(b);
            b_length = length;                                              // a_length of b_I byte array after trimming zerros
            Array.Reverse(b_I);                                             // reversion

            // reduction
            a_I = RedukceByteArr(a_I);
            b_I = RedukceByteArr(b_I);

            // method ArrMultiObecneOpt2 called on card                 
            byte[] dec;
            byte[] ver;          
            
            // connection to the card
            Inicializace();
            try
            {
                // a_I and b_I were trimmed to their significant bytes plus one zero, which leaves
                // their values unchanged; modulus_I keeps all 128 bytes.
                dec = getService().ArrMultiObecneOpt2(a_I, b_I);
                dec = Modulo(dec, modulus_I);                                   // modulo operation of im result and modulus
                UkonciSpojeni();

                ver = OvereniMul(a_I, b_I, modulus_I);
                
                // return result for RSA multiplication := a x b mod n, in decimal format
                return ("Schoolbook on card a * b:\r\n" + Arr2String(dec) + 
                    "\r\n\r\na * b (verification eq):\r\n" + Arr2String(ver) 
                    + "\r\n\r\nbit-lengths: a= " + (a_length * 8) + " bits,  b= " + (b_length * 8) 
                    + " bits,  mod= " + (m_length * 8) + " bits \r\n\r\n"); 
            }
            catch
            {
               UkonciSpojeni();
               return ("Smart card/card reader exception, please check the connection of smart card and card reader.");
            }
        }
        

        #region Greater
        /*
         Return TRUE or FALSE, b is for length of each arrays evaluated as greather or equeal.
         */
        public static bool UrciVetsiInt(byte[] a, byte[] b)
        {
            // Returns true when a >= b, equal values included. A leading zero run is trimmed
            // first.
            byte[] red_a;
            // for zero array, reductions a and b
            if (a[0] == 0x00)
                red_a = RedukceByteArr(a);
            else
            {
                red_a = a;
            }

            byte[] red_b;
            if(b[0] == 0x00)
                red_b = RedukceByteArr(b);
            else
            {
                red_b = b;
            }

            // After trimming, a longer array is taken as the larger value; arrays of equal length
            // are compared from the most significant byte.
            int len_A = red_a.Length;           // length of A
            int len_B = red_b.Length;           // length of B

            // if A array is longer than B need to return TRUE
            if (len_A > len_B)
                return true;
            // if B array is longer than A return false
            if (len_B > len_A)
                return false;
            // A and B same lengths
            for(int i = 0; i < len_A; i++)
            {
                if (red_a[i] > red_b[i])        // bytes of A has greather value as the byte in B, TRUE is returned
                    return true;                
                if (red_a[i] < red_b[i])        // false is returned
                    return false;
                if (len_A-1 == i)               // checking if equal, and returning true as required in the algorithm
                    return true;
                
            }

            return true;
        
        }
        #endregion

#region Reductions
        #region Reduction of zeros length
        /*
            Byte array reduction of 0x00's
         */
         public static byte[] RedukceByteArr(byte[] a)
         {
             // Drops leading zero bytes but keeps exactly one 0x00 in front. Example: {0, 0, 0, 5,
             // 7} gives offset 3 and returns {0, 5, 7}, and an all-zero array returns {0, 0}.
             int offset = 0;
             byte[] ret;
             int posun = 0;
             

             // reduction of zeros, from left to right if zeros 0x00 are occuring at the beginning of array
             if (a[0] == 0x00)
             {
                 for(int k = 0; k < a.Length-1;k++)
                 {
                    // Stops at the first nonzero byte; offset counts the leading zeros, capped at
                    // a.Length - 1.
                    if (a[k] != 0x00)
                        break;
                    offset = offset + 1;
                 
                 }

                 // The + 1 keeps one leading zero byte; posun is the number of zeros dropped.
                 ret = new byte[a.Length - offset + 1]; 
                 posun = a.Length - ret.Length;

                 for (int i = ret.Length-1; i >= 0; i--)
                     ret[i] = a[i + posun];
             }
             else ret = a;

             // When a[0] is nonzero, ret is a itself, so changing the result also changes a.
             return ret;
         }
#endregion

#region Length Reduction
         /*
          * Reduction to parameter length - padding with 0x00
          * a array is expand by 0x00's
          */ 
         public static byte[] VyrovnaniByteArr(byte[] a, int len)
         {
             int length_A = a.Length;               // length of array a
             // Right-aligns a in len bytes and keeps its value. Example: {5, 7} with len 4 gives
             // {0, 0, 5, 7}. len must not be below a.Length, or the copy index starts negative.
             byte[] to_return = new byte[len];      // variable for result
                         
             // padding with 0x00
             for (int i = 0; i < len-length_A; i++) {
                 to_return[i] = 0x00;
             }

             int adding = 0;
             for (int i = len-length_A; i < len; i++) {
                 to_return[i] = a[adding];
                 adding++;
             }

             return to_return;
         }

 #endregion
#endregion
        #region Comba

            /*
         * Computing a x b mod n on the card
         */
        public string VypoctiSoucinComba(string a, string b, string modulus)
        {
            // from string input to byte-array input and modification by a_length, b_length and m_length bit-size. (It must be reversed because of BigInteger structure)
            byte[] a_I = String2ArrReverse(a);
            a_length = length;                                              // a_length of a_I byte array after trimming zerros
            Array.Reverse(a_I);                                             // reversion

            byte[] modulus_I = String2ArrReverse(modulus);
            // modulus_I stays in String2ArrReverse order here and is turned big-endian only after
            // the card call, just before Modulo.
            m_length = length;                                              // a_length of modulus byte array            

            byte[] b_I = String2ArrReverse(b);
            b_length = length;                                              // a_length of b_I byte array after trimming zerros
            Array.Reverse(b_I);                                             // reversion

            // reductions and the longest byte array
            byte[] red_a = RedukceByteArr(a_I);
            byte[] red_b = RedukceByteArr(b_I);
            int i = red_a.Length;
            int j = red_b.Length;
            int len;

            if (i > j)
                len = i;
            else
                len = j;

            // CombaOpt reads little-endian arrays, so a_I and b_I are reversed in place for the
            // card call and reversed again before verification.
            Array.Reverse(a_I);
            Array.Reverse(b_I);

            // method CombaOpt called on card                 
            byte[] dec;
            byte[] ver;

            
            // connection to the card
            Inicializace();
            try
            {
                dec = getService().CombaOpt(a_I, b_I, len);
                Array.Reverse(modulus_I);
                // The card result is little-endian; reversing it gives Modulo the same byte order
                // as modulus_I.
                Array.Reverse(dec);
                dec = Modulo(dec, modulus_I);                                   // modulo operation of im result and modulus
                UkonciSpojeni();


                // Undoes the reversal made for the card, so OvereniMul sees a_I and b_I in the
                // same order as modulus_I.
                Array.Reverse(a_I);
                Array.Reverse(b_I);
                ver = OvereniMul(a_I, b_I, modulus_I);
                
                // return result for RSA multiplication := a x b mod n, in decimal format
                return ("Comba method on card a * b:\r\n" + Arr2String(dec) + 
                    "\r\n\r\na * b (verification eq):\r\n" + Arr2String(ver) 
                    + "\r\nbit-lengths: a= " + (a_length * 8) + " bits,  b= " + (b_length * 8) 
                    + " bits,  mod= " + (m_length * 8) + " bits \r\n\r\n\r\n"); 
            }
            catch
            {
               UkonciSpojeni();
               return ("Smart card/card reader exception, please check the connection of smart card and card reader.");
            }
        }

        /// <summary>
        /// Column-wise product of little-endian arrays, where index 0 is the least significant
        /// byte. Only the low size bytes of a and b are read, and the result has 2 * size bytes.
        /// </summary>
        public static byte[] CombaOpt(byte[] a, byte[] b, int size)
        {
            byte[] result = new byte[size + size];
            // piece can reach size * 255 * 255 plus a carry, which is 8,323,200 for 128 bytes and
            // stays well inside int.
            int  piece = 0;
            // prvni cast
            for (int i = 0; i < size; i++)
            {
                // Column i sums every a[j] * b[i - j] with both indices below size, plus the carry
                // left from column i - 1.
                for (int j = 0; j <= i; j++)
                    piece = a[j]* b[i - j] + piece;

                result[i] = (byte)(piece & 255);
                // Example with size 1, a = {3}, b = {200}: column 0 gives piece 600, stores 88 and
                // carries 2 into column 1.
                piece >>= 8;
            }
            // druha cast
            for (int i = size; i < size+size; i++)
            {
                // For the top column, 2 * size - 1, this loop is empty, so that byte holds only
                // the final carry. In the example above it is 2, giving 2 * 256 + 88 = 600.
                for (int j = i - size + 1; j <= size - 1; j++)
                    piece = a[j] * b[i - j] + piece;

                result[i] = (byte)(piece & 255);
                piece >>= 8;
            }

            return result;
        }
#endregion

#region Conversions Arr2String, String2Arr, String2ArrReverse
        // converting input result from card to decimal format of string type
        public static string Arr2String(byte[] input)
        {
            BigInteger big = new BigInteger(input);
            return big.ToString(10);
        }

        // converting string input of type int to byte-array for BigInteger computation 
        public static byte[] String2Arr(string input)
        {
            // returned array
            byte[] to_out = new byte[RSAsize / 8];                          // 128byte-long array for 1024bit operations            
            
            // Unlike String2ArrReverse, the bytes stay in getBytes order at the front, followed by
            // zeros.
            BigInteger big = new BigInteger(input, 10);                    // input, decimal and base 10

            // global var of the length
            length = big.getBytes().Length;                                // using legth to the main, easier than length() operation on array                        

            // for length                
            for (int i = 0; i < length; i++)
                to_out[i] = big.getBytes()[i];
            // rest in to_out filled by 0x00 bytes
            for (int i = length; i < (RSAsize / 8); i++)
                to_out[i] = 0x00;

            return to_out;
        }

        /* After conversion in BigInteger.. algorithm is doing that from The Most Significant bit
         * to zerros. They (0x00) are on the first place, two bytes later are attempts to continue
         * operation.
         * Therefor, array inversion is done. All zeros (0x00) have to come on the end
         * of the array. Because a_length is considered until the first non-zero value.
         * Also in the brackets, at the beginning of the each operations is then sorted the array.
         */

        // converting string input of type integer to byte-array for BigInteger computation             
        public static byte[] String2ArrReverse(string input)
        {
            // returned array
            byte[] to_out = new byte[RSAsize / 8];                          // 128byte-long array for 1024bit operations            
                        
            // bits decompositino a base10 to BigInteger in byte-array format
            BigInteger big = new BigInteger(input, 10);                     // input, decimal and base 10
            byte[] temp = big.getBytes();
            
            // Each call overwrites the static length, so callers copy it right after the call,
            // before the next conversion. A value longer than 128 bytes makes the copy below
            // throw, and callers convert outside their try.
            length = temp.Length;                                           // global var of the length  
            // After this reversal and the caller's own Array.Reverse, the getBytes bytes end up at
            // the end of the 128-byte array in their original order, with zeros in front. Example:
            // two bytes {x, y} become 126 zeros followed by x, y.
            Array.Reverse(temp);                                            // reversion of the array
                                            
            // conversion to byte-array
            for (int i = 0; i < length; i++)
                to_out[i] = temp[i];

            // rest in to_out filled by 0x00 bytes
            for (int i = length; i < (RSAsize / 8); i++)
                to_out[i] = 0x00;

            return to_out;
        }
#endregion

        #region Modular operations - Java Card verification
        /*
         * Calling modulo computation a % mod from BigInteger library 
         * and returning the array of the result to byte[] array
         */
        public static byte[] Modulo(byte[] a, byte[] modulus)
        {
            // BigInteger conversion to facilitate computing
            BigInteger big_a = new BigInteger(a);                       // BigInteger of input array a 
            BigInteger big_r = new BigInteger(modulus);                 // BigInteger of modulus
            
            big_a %= big_r;                                             // operator modulo % for BigInteger (returning BigInteger)            
            
            return big_a.getBytes();                                    // conversion from BigInteger outputu to byte[] type
        }

        /*
         *  Simple multiplication a x b mod modulus for verification in .NET
         */
        public static byte[] OvereniMul(byte[] a, byte[] b, byte[] modulus)
        {
            BigInteger big_a = new BigInteger(a);
            BigInteger big_b = new BigInteger(b);
            BigInteger big_m = new BigInteger(modulus);
            
            return ((big_a * big_b) % big_m).getBytes();
        }

        /*
         *  Simple addition a + b mod modulus
         */
        public static byte[] OvereniAdd(byte[] a, byte[] b, byte[] modulus)
        {
            BigInteger big_a = new BigInteger(a);
            BigInteger big_b = new BigInteger(b);
            BigInteger big_m = new BigInteger(modulus);

            return ((big_a + big_b) % big_m).getBytes();
        }

        /*
         *  Simple substraction a - b mod modulus
         */
        public static byte[] OvereniSub(byte[] a, byte[] b, byte[] modulus)
        {
            BigInteger big_a = new BigInteger(a);
            BigInteger big_b = new BigInteger(b);
            BigInteger big_m = new BigInteger(modulus);

            // % keeps the sign of a - b, so a < b is brought back into [0, modulus).
            return (((big_a - big_b) % big_m + big_m) % big_m).getBytes();
        }

        /*
         * Computing a ^ e mod n at the .NET BigInteger library
         */
        public static byte[] OvereniEx(byte[] a, byte[] b, byte[] modulus)
        {
            BigInteger big_a = new BigInteger(a);
            BigInteger big_exp = new BigInteger(b);
            BigInteger big_m = new BigInteger(modulus);

            return ((big_a.modPow(big_exp, big_m)).getBytes());
        }
#endregion

        /*
         * Controlling number length saved in BigInteger, 0 is returned for not number input
         */         
        public static int ControlNumber(string a)
        {
            // Any text that does not parse as a base-10 number returns 0.
            int numberLength  = 0;
            try
            {
                BigInteger converted = new BigInteger(a, 10);
                numberLength = converted.getBytes().Length;
                return numberLength;
            }
            catch
            {
                return numberLength;
            }
        }

        public string GetRandom()
        {
            Inicializace();

            byte[] zero = new byte[RSAsize / 8];

            // This card call has no catch, so a card failure propagates to the caller once the
            // channel is released.
            string tmp;
            try
            {
                tmp = "Random: " + Arr2String(getService().RandomGen(zero));
            }
            finally
            {
                UkonciSpojeni();
            }

            return tmp;
        }
    }
}
