/*
 * Unit tests that call the encryption and shared helper libraries directly, without starting the
 * host. EncryptionTests checks that EncryptSHA512 output comes back through DecryptSHA512, is the
 * same each time for the same input, and still decodes after URL encoding. It also checks that
 * DecryptSHA512 reads EncryptString output and how each decrypt call reacts to bad input.
 * SharedTests checks XML deserialisation into nested classes, worksheet-name quoting,
 * range-address validation, the Office version lookup and the error log.
 */
using System;
using System.IO;
using System.Web;
using Lormevik.Breeze.Encrypt;
using Lormevik.BreezePanel.Shared;
using Xunit;

namespace Lormevik.BreezePanel.Tests
{
    public class EncryptionTests
    {
        [Fact]
        public void SavedPasswordComesBackAsTyped()
        {
            // A non-ASCII letter and a space make the round trip prove that the text comes back
            // exactly, not just plain ASCII.
            var saved = EncryptionManager.EncryptSHA512("pässword 1");
            Assert.NotEqual("pässword 1", saved);
            Assert.Equal("pässword 1", EncryptionManager.DecryptSHA512(saved));
        }

        [Fact]
        public void QueryStringValueIsUrlSafeAndStable()
        {
            // Encrypting the same text twice must give the same string, so the encoded value can
            // be compared as a query-string parameter.
            var first = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512("https://breeze.example/sites/a"));
            var second = HttpUtility.UrlEncode(EncryptionManager.EncryptSHA512("https://breeze.example/sites/a"));
            Assert.Equal(first, second);
            Assert.DoesNotContain("+", first);
            Assert.DoesNotContain("/", first);
            Assert.Equal("https://breeze.example/sites/a", EncryptionManager.DecryptSHA512(HttpUtility.UrlDecode(first)));
        }

        [Fact]
        public void DecryptSHA512FallsBackToTripleDesAndPassesEmptyThrough()
        {
            // Null and empty input are handed back as they are rather than decrypted.
            Assert.Null(EncryptionManager.DecryptSHA512(null));
            Assert.Equal("", EncryptionManager.DecryptSHA512(""));
            // Text made by EncryptString with this key is still read by DecryptSHA512, so values
            // written that way stay readable through the one call.
            var older = EncryptionManager.EncryptString("old value", "SHA512_ENCRYPT_KEY_PLACEHOLDER");
            Assert.Equal("old value", EncryptionManager.DecryptSHA512(older));
            // Input that is in neither form ends in an exception of exactly type Exception,
            // because Assert.Throws does not accept subclasses.
            Assert.Throws<Exception>(() => EncryptionManager.DecryptSHA512("not base64!"));
        }

        [Fact]
        public void DecryptStringNeedsTheSamePassword()
        {
            var encrypted = EncryptionManager.EncryptString("value", "one");
            Assert.Equal("value", EncryptionManager.DecryptString(encrypted, "one"));
            // A wrong password must throw rather than return other text.
            Assert.Throws<Exception>(() => EncryptionManager.DecryptString(encrypted, "two"));
        }

        [Fact]
        public void DecryptReportsWrongInput()
        {
            // Unlike DecryptSHA512, these two calls report bad input by returning a message that
            // starts with "Wrong Input. " instead of throwing.
            Assert.StartsWith("Wrong Input. ", EncryptionManager.Decrypt("not base64!"));
            Assert.StartsWith("Wrong Input. ", EncryptionManager.DecryptGalrotro("not base64!"));
        }
    }

    public class SharedTests
    {
        /// <summary>
        /// Test-only classes whose fields default to true, so reading LockDocument as false proves
        /// the XML value won over the default.
        /// </summary>
        public class AllocationSettings { public bool LockDocument = true; public bool LockStyling = true; }
        public class BreezeProperties { public AllocationSettings Allocations = new AllocationSettings(); }

        [Fact]
        public void SerialiserReadsWrittenProperties()
        {
            var xml = "<BreezeProperties><Allocations><LockDocument>false</LockDocument><LockStyling>true</LockStyling></Allocations></BreezeProperties>";
            var properties = Serialiser.DeserializeString<BreezeProperties>(xml);
            Assert.False(properties.Allocations.LockDocument);
            Assert.True(properties.Allocations.LockStyling);
        }

        [Fact]
        public void AllocationRangeRules()
        {
            Assert.Equal("Sheet1", BreezeUtil.FormatWorksheetName("Sheet1"));
            // A name with spaces or quotes is wrapped in single quotes and each inner quote is
            // doubled; a plain name is left as it is.
            Assert.Equal("'My ''Q1'' data'", BreezeUtil.FormatWorksheetName("My 'Q1' data"));
            // An empty string means the address is valid; a comma-separated, multi-area address
            // gets a non-empty message.
            Assert.Equal(string.Empty, BreezeUtil.ValidateRangeAddress("$A$1:$C$4"));
            Assert.NotEqual(string.Empty, BreezeUtil.ValidateRangeAddress("$A$1:$B$2,$D$4"));
            Assert.Equal(string.Empty, BreezeUtil.ValidateHeaderRangeAddress("$A$1:$C$1"));
            // A header range must be a single row, so $A$1:$C$2, which spans two rows, fails.
            Assert.NotEqual(string.Empty, BreezeUtil.ValidateHeaderRangeAddress("$A$1:$C$2"));
        }

        [Fact]
        public void OfficeVersionIsEmptyWithoutOffice()
        {
            // On a machine without Office, the lookup returns an empty string rather than
            // throwing.
            Assert.Equal(string.Empty, OfficeVersion.GetOfficeApplicationVersion(OfficeVersion.OfficeComponent.Word));
        }

        [Fact]
        public void LogHelperWritesInnerExceptions()
        {
            var error = new InvalidOperationException("outer", new ArgumentException("inner"));
            var trace = BreezeLogHelper.GetFullStackTrace(error);
            Assert.Contains("outer", trace);
            Assert.Contains("inner", trace);
            // Error must also write the inner exception's message into the file at LogFilePath,
            // not just the outer one.
            BreezeLogHelper.Error(error);
            Assert.Contains("inner", File.ReadAllText(BreezeLogHelper.LogFilePath));
        }
    }
}
