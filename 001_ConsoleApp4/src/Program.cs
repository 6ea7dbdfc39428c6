/*
 * Hashes a fixed password with PBKDF2, then writes the password and its hash to a text file and
 * the console. CalculateHash gets a fresh random 16-byte salt from GenerateSalt and derives a
 * 16-byte key with HMAC-SHA512 over 10,000 iterations.
 */
using Microsoft.AspNetCore.Cryptography.KeyDerivation;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


namespace ConsoleApp4
{
    class Program
    {
        static void Main(string[] args)
        {
            string destination = @"D:\Исходники программ\web-catalog\Password creator\pas.txt";

            string pass = "<password>";

            string passhash = CalculateHash(pass);



            // Passing false overwrites any existing file rather than appending.
            using (StreamWriter writer = new StreamWriter(destination, false, System.Text.Encoding.Default))

            {

                writer.WriteLine(pass + " - " + passhash);
            }

            Console.WriteLine(pass + " - " + passhash);
            // Waits for Enter so the console window stays open.
            Console.ReadLine();
         
          }
        private static string CalculateHash(string input)
        {
            byte[] salt = GenerateSalt(16);

            byte[] hashed = KeyDerivation.Pbkdf2(
                                 input,
                                 salt,
               KeyDerivationPrf.HMACSHA512,
               10000,
              16);

            // The salt is kept beside the hash so a later check can repeat the derivation; each
            // 16-byte part becomes 24 Base64 characters.
            return Convert.ToBase64String(salt) + ":" +
              Convert.ToBase64String(hashed);
        }
        private static byte[] GenerateSalt(int length)
        {
            byte[] ret = new byte[length];

            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(ret);
            return ret;


        }
    }
}
