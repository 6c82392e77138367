/*
 * Names the seeded books, one seeded author and the sign-in details of three seeded accounts, so
 * tests can refer to server data by name instead of repeating raw strings.
 */
namespace TalveVio.Tests.App
{
    /// <summary>
    /// Books and accounts of the server's seed data (stubs/BookServer/catalogue.json).
    /// </summary>
    internal static class Seed
    {
        /// <summary>
        /// Book ids are GUID strings that must match the server's seed exactly, because the tests
        /// find shelf and store items by comparing them with each item's Id.
        /// </summary>
        public const string SaltRoad = "f9c6a2f5-f87e-4a65-b362-6c15f7fc6ffd";
        public const string CoffeeStories = "a9432107-5c16-4f59-9a7b-8a49a0f208c9";
        public const string CountingStars = "655455a7-d520-4ad6-8078-beaecb984c9f";
        public const string HighlandRain = "3960b310-4e4c-41ea-a313-ccf67895a1f3";
        public const string Beekeeping = "c4a4fbe3-e655-4608-87a8-6ad2562f5fc2";
        public const string BedtimeTales = "89ca837b-4e1b-4237-b9ab-92c75e525057";
        public const string MarketDay = "37c19ca2-6648-4cbb-8c23-abb45e7a4a05";
        public const string MeronTadesse = "40fe061b-67b1-4e74-99a5-cbb8d3b2c561";

        /// <summary>
        /// Reader, author and buyer accounts; ShelfJobsTests signs in as the buyer and expects that
        /// account's shelf to hold three books.
        /// </summary>
        public const string ReaderEmail = "reader@talvevio.test";
        public const string ReaderPassword = "Reader-2024";
        public const string ReaderPhone = "+251911000001";
        public const string AuthorEmail = "meron@talvevio.test";
        public const string AuthorPassword = "Author-2024";
        public const string BuyerEmail = "buyer@talvevio.test";
        public const string BuyerPassword = "Buyer-2024";
    }
}
