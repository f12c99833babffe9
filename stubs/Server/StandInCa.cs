// Stand-in for the public certificate authorities behind the https hosts: a local CA trusted by the current user, minting host certificates.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ServerStandIn {

	static class StandInCa {

		const string Subject = "CN=Talrora Stand-in Root CA, O=ServerStandIn";
		static readonly object gate = new object();
		static X509Certificate2 ca;
		static RSA leafKey;
		static readonly ConcurrentDictionary<string, X509Certificate2> leaves = new ConcurrentDictionary<string, X509Certificate2>();

		/// <summary>
		/// Once per process: loads the CA cached under the user's home (or makes a new one) and puts it
		/// in CurrentUser Root, removing older CAs of the same subject.
		/// </summary>
		public static void EnsureTrusted() {
			lock (gate) {
				if (ca != null) return;
				var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".talrora-standin");
				var file = Path.Combine(dir, "ca.pfx");
				X509Certificate2 cert = null;
				if (File.Exists(file)) {
					try {
						cert = X509CertificateLoader.LoadPkcs12FromFile(file, null, X509KeyStorageFlags.Exportable);
						if (!cert.HasPrivateKey || cert.NotAfter < DateTime.Now.AddDays(30)) cert = null;
					} catch (CryptographicException) {
						cert = null;
					}
				}
				if (cert == null) {
					using (var key = RSA.Create(2048)) {
						var req = new CertificateRequest(Subject, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
						req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
						req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
						req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
						var made = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
						Directory.CreateDirectory(dir);
						byte[] pfx = made.Export(X509ContentType.Pfx);
						File.WriteAllBytes(file, pfx);
						cert = X509CertificateLoader.LoadPkcs12(pfx, null, X509KeyStorageFlags.Exportable);
					}
				}
				using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser)) {
					store.Open(OpenFlags.ReadWrite);
					bool present = false;
					foreach (var old in store.Certificates.Find(X509FindType.FindBySubjectDistinguishedName, cert.Subject, false)) {
						if (old.Thumbprint == cert.Thumbprint) present = true; else store.Remove(old);
					}
					if (!present) store.Add(X509CertificateLoader.LoadCertificate(cert.RawData));
				}
				leafKey = RSA.Create(2048);
				ca = cert;
			}
		}

		/// <summary>A certificate for the host (SAN dns name), signed by the CA; cached per host.</summary>
		public static X509Certificate2 For(string host) {
			return leaves.GetOrAdd(host, h => {
				lock (gate) {
					var req = new CertificateRequest("CN=" + h, leafKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
					var san = new SubjectAlternativeNameBuilder();
					san.AddDnsName(h);
					req.CertificateExtensions.Add(san.Build());
					req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
					req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
					req.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
					req.CertificateExtensions.Add(X509AuthorityKeyIdentifierExtension.CreateFromCertificate(ca, true, false));
					var serial = new byte[12];
					RandomNumberGenerator.Fill(serial);
					serial[0] &= 0x7f;
					using (var cert = req.Create(ca, DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1), serial)) {
						var pfx = cert.CopyWithPrivateKey(leafKey).Export(X509ContentType.Pfx);
						return X509CertificateLoader.LoadPkcs12(pfx, null);
					}
				}
			});
		}
	}
}
