/*
 * Exercises the encryption, hashing, PDF form, zip and distance services, mostly resolved from the
 * Ninject kernel that Host.Start builds. Each test builds its own kernel, so none relies on state
 * left by another. Encryption is checked both ways, including how it treats input that is already
 * in the target state. ObjectEncryptionBase is exercised through a small subclass defined here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Ninject;
using Xunit;
using Zalrivel.Sitefinity.Utils.Encryption;
using Zalrivel.Sitefinity.Utils.Encryption.Interfaces;
using Zalrivel.Sitefinity.Utils.Locations;

namespace Zalrivel.Sitefinity.Utils.Tests;

public class EncryptionTests
{
	[Fact]
	public void Encryption_RoundTripsAndRefusesTwice()
	{
		// Both encrypt and decrypt calls use the same shared key, "shared", so the round trip only
		// holds when the keys match.
		var encryption = Host.Start().Get<IEncryption>();
		var cipher = encryption.EncryptStringAES("secret", "shared");
		Assert.True(encryption.IsEncrypted(cipher));
		Assert.Equal("secret", encryption.DecryptStringAES(cipher, "shared"));
		// EncryptStringAES first runs the same check as IsEncrypted and throws on a cipher text
		// instead of wrapping it again. DecryptStringAES likewise throws on plain text.
		Assert.Contains("already encrypted", Assert.Throws<Exception>(() => encryption.EncryptStringAES(cipher, "shared")).Message);
		Assert.Contains("already decrypted", Assert.Throws<Exception>(() => encryption.DecryptStringAES("secret", "shared")).Message);

		// The source stream is left at position 4, yet the whole body comes back, so the stream is
		// encrypted from its start and not from its current position.
		var encrypted = encryption.EncryptStreamAES(new MemoryStream(Encoding.UTF8.GetBytes("stream body")) { Position = 4 }, "shared");
		Assert.Equal("stream body", new StreamReader(encryption.DecryptStreamAES(encrypted, "shared")).ReadToEnd());
	}

	public class Card { public string Number { get; set; } }

	/// <summary>
	/// Encrypts and decrypts through the base class's EncryptValue and DecryptValue, one property
	/// at a time.
	/// </summary>
	private class CardEncryption : ObjectEncryptionBase<Card>
	{
		public override void Encrypt(Card card) => card.Number = EncryptValue(card.Number);
		public override void Decrypt(Card card) => card.Number = DecryptValue(card.Number);
	}

	[Fact]
	public void ObjectEncryption_IsIdempotent()
	{
		var card = new Card { Number = "4111" };
		var cards = new CardEncryption();
		cards.Encrypt(card);
		var once = card.Number;
		// Unlike EncryptStringAES, EncryptValue leaves an already encrypted value as it is, so a
		// second call keeps the same cipher.
		cards.Encrypt(card);
		Assert.True(Crypto.IsEncrypted(once) && once == card.Number);
		cards.Decrypt(card);
		// A second Decrypt on plain text keeps "4111" instead of failing.
		cards.Decrypt(card);
		Assert.Equal("4111", card.Number);
	}

	[Fact]
	public void PasswordHasher_BuildsRecognisesAndVerifies()
	{
		var hasher = Host.Start().Get<IPasswordHasher>();
		var hash = hasher.BuildHash("pa55");
		Assert.True(hasher.IsHash(hash));
		Assert.False(hasher.IsHash("pa55"));
		Assert.True(hasher.VerifyHash("pa55", hash));
		Assert.False(hasher.VerifyHash("pa56", hash));
	}

	[Fact]
	public void FormFiller_FillsAndFlattens()
	{
		var form = new MemoryStream();
		var document = new Document();
		var writer = PdfWriter.GetInstance(document, form);
		document.Open();
		// Builds a one-page PDF holding a single AcroForm text field named "name", so the filler
		// has a real field to find.
		writer.AddAnnotation(new TextField(writer, new Rectangle(50, 700, 300, 720), "name").GetTextField());
		document.Close();

		var filled = Host.Start().Get<Pdf.Interfaces.IFormFiller>().FillForm(new MemoryStream(form.ToArray()),
			new Dictionary<string, string> { ["name"] = "Jane Roe", ["absent"] = "x" });
		var reader = new PdfReader(filled.ToArray());
		// No form fields remain, which shows the filled form was flattened into page content.
		Assert.Empty(reader.AcroFields.Fields);
		// Object numbers start at 1 because entry 0 of the cross-reference table is never a real
		// object. Only streams are kept, because the flattened text lives in a content stream.
		var streams = Enumerable.Range(1, reader.XrefSize - 1).Select(reader.GetPdfObject).OfType<PrStream>();
		Assert.Contains(streams, s => Encoding.ASCII.GetString(PdfReader.GetStreamBytes(s)).Contains("(Jane Roe)"));
	}

	[Fact]
	public void Zip_ZipsAndUnzipsAFolder()
	{
		// The trailing slash lets the later paths be built by plain concatenation.
		var root = Path.Combine(Path.GetTempPath(), "z" + Guid.NewGuid()) + "/";
		Directory.CreateDirectory(root + "in/sub");
		File.WriteAllText(root + "in/sub/a.txt", "zipped");
		try
		{
			var zip = Host.Start().Get<Files.Interfaces.IZipFileWrapper>();
			zip.CreateFromDirectory(root + "in", root + "a.zip");
			zip.ExtractToDirectory(root + "a.zip", root + "out");
			// The nested "sub" folder comes back intact, so relative paths inside the archive are
			// kept.
			Assert.Equal("zipped", File.ReadAllText(root + "out/sub/a.txt"));
		}
		finally { Directory.Delete(root, true); }
	}

	[Fact]
	public void Distance_InMilesBetweenValidPoints()
	{
		var calculator = Host.Start().Get<Locations.Interfaces.ILocationDistanceCalculator>();
		var newYork = new LatLng { Lat = 40.7128, Lng = -74.0060 };
		// New York to Los Angeles is about 2446 miles, so the result is in miles and not
		// kilometres.
		Assert.InRange(calculator.GetDistance(newYork, new LatLng { Lat = 34.0522, Lng = -118.2437 }), 2441, 2451);
		// A latitude of 91 is outside the valid -90 to 90 range and is rejected.
		Assert.Throws<ArgumentOutOfRangeException>(() => calculator.GetDistance(newYork, new LatLng { Lat = 91 }));
	}
}
