/*
 * Runs the framework's main features once each and prints what they return. It loads the shipped
 * master.config for the application Example, then hashes a password, signs and verifies a value,
 * shifts a UTC time into a player zone, filters strings with a composed predicate, and saves a row
 * through an EF Core context whose save hooks stamp it. The configuration must be loaded first,
 * because the server paths and URLs printed next are derived from it.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.EntityFrameworkCore;
using Peltara.Framework.Configuration;
using Peltara.Framework.Cryptography;
using Peltara.Framework.CustomTypes;
using Peltara.Framework.EFCore;
using Peltara.Framework.EFCore.Interfaces;
using Peltara.Framework.Enums;
using Peltara.Framework.Expressions.Binary;

// Settings: the shipped master.config, read as the application "Example".
MasterConfig.Init(Path.Combine(AppContext.BaseDirectory, "master.config"), "Example");
Console.WriteLine($"Data path:         {MasterConfig_Server.MainServerPath_Data}");
// The customer URL is the data URL with the customer number appended, so 42 ends in /42.
Console.WriteLine($"Customer 42 URL:   {MasterConfig_Server.ActURL_CustomerData(42)}");
Console.WriteLine($"Login ban periods: {string.Join(",", MasterConfig_Server.LoginBanPeriodsSeconds)}");

// Password hashing.
var hash = PasswordHelper.HashPassword(PasswordType.Pbkdf2, "secret", PasswordHelper.CreateSalt());
Console.WriteLine($"PBKDF2 hash:       {Convert.ToBase64String(hash)}");

// RSA signatures.
using (var rsa = new RSACryptoServiceProvider(2048))
{
    // The private key comes from the XML export with private parameters and the public key from
    // the export without them, so verifying uses only public data.
    var signature = RsaSignature.Sign("{\"order\":1}", RsaSignature.GetPrivateKey(rsa.ToXmlString(true)));
    var publicKey = RsaSignature.GetPublicKey(rsa.ToXmlString(false));
    // Only the exact signed text verifies, so changing the order number from 1 to 2 prints False.
    Console.WriteLine($"Signature valid:   {RsaSignature.Verify("{\"order\":1}", signature, publicKey)}, changed value: {RsaSignature.Verify("{\"order\":2}", signature, publicKey)}");
}

// Date and time in the player's zone.
var zone = TimeZoneInfo.CreateCustomTimeZone("Player", TimeSpan.FromHours(2), "Player", "Player");
var utc = GfDateTime.Parse("2024-03-05T23:30:00Z");
// 23:30 UTC on 5 March plus two hours gives 01:30 on 6 March in player time.
Console.WriteLine($"Player time:       {utc} is {utc.ToLocalPlayerTime(zone)} at +02:00");

// Predicate expressions.
var filter = new Or<string>
{
    Left = new StringExpression { Operation = StringExpression.StringOperation.StartsWith, Value = "a" },
    Right = new NotExpression<string>(new StringExpression { Operation = StringExpression.StringOperation.Contains, Value = "an" })
};
var fruits = new[] { "apple", "banana", "cherry", "mango" };
// apple and cherry pass: apple starts with "a" and cherry has no "an". banana and mango contain
// "an" and don't start with "a", so they fail both sides.
Console.WriteLine($"Filtered:          {string.Join(", ", fruits.AsQueryable().Where(filter.ToExpression()))}");

// EF Core context with save hooks.
using (var context = new ShopContext())
{
    var product = new Product { Name = "Widget" };
    context.Catalog.Products.Add(product);
    context.SaveChanges();
    // SaveChanges calls OnUpdate on the inserted product, so UpdatedAt holds the UTC save time.
    // The in-memory store named shop starts empty in a new process, so the count is 1.
    Console.WriteLine($"Saved product:     {context.Catalog.Products.Count()} row, updated at {product.UpdatedAt:o}");
}

/// <summary>
/// Implementing IUpdateTrigger makes the context call OnUpdate when the entity is saved, including
/// on insert.
/// </summary>
public class Product : IUpdateTrigger
{
    public int Id { get; set; }
    public string Name { get; set; }
    public DateTime UpdatedAt { get; set; }

    public void OnUpdate() => UpdatedAt = DateTime.UtcNow;
}

public class Catalog : BaseSet
{
    public Catalog(DbContext db) : base(db) { }

    public DbSet<Product> Products => Db.Set<Product>();
}

public class ShopContext : AbstractGfContext
{
    public ShopContext() : base(new DbContextOptionsBuilder<ShopContext>().UseInMemoryDatabase("shop").Options) { }

    /// <summary>
    /// Each access builds a new Catalog around this context, so entities added through any of them
    /// are tracked by the same context.
    /// </summary>
    public Catalog Catalog => new Catalog(this);
}
