/*
 * Checks how Fileset loads a deployment manifest against an XSD. A valid manifest yields LoadedOk
 * with its id, release date, install and delete file lists, install controls and raw XML sections.
 * A manifest that breaks the shipped schema yields FailedValidation. One that passes a permissive
 * schema but lacks the install-control section yields FailedLoading. A separate test checks that a
 * lone file fails SYMETROSignatureFile's signature check.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using SYMETRO.Utilities;
using Xunit;

namespace SYMETRO.Tests
{
    public class FilesetTests
    {
        /// <summary>
        /// The first install control carries batt="false" and the second none. They read back as
        /// False and True, so an absent attribute counts as true.
        /// </summary>
        const string Manifest = @"<FileDeploymentManifest>
  <FilesetId>12</FilesetId><ReleaseDate>2024-03-01</ReleaseDate>
  <MinimumReleaseDB>7.180</MinimumReleaseDB><MaximumReleaseDB>7.190</MaximumReleaseDB>
  <Title>Spring release</Title><Description>Fees fixes</Description>
  <Returns><Return>School census</Return></Returns>
  <InstallFiles><Filename>Fees.dll</Filename><Filename>Fees.xsd</Filename></InstallFiles>
  <DeleteFiles><Filename>Old.dll</Filename></DeleteFiles>
  <FilesetInstallControl><FilesetId batt=""false"">10</FilesetId><FilesetId>11</FilesetId></FilesetInstallControl>
</FileDeploymentManifest>";

        /// <summary>The manifest schema that ships with 011, found from this file (or from the checkout the tests run in).</summary>
        static string Schema([CallerFilePath] string here = "")
        {
            // CallerFilePath fills here with this source file's path at compile time. The schema
            // is looked for one folder above it, and otherwise taken relative to the current
            // directory.
            string schema = "SYMETRO/Utilities/FileDeploymentManifest.xsd";
            string beside = Path.Combine(Path.GetDirectoryName(here), "..", schema);
            return File.Exists(beside) ? beside : schema;
        }

        static string Write(string text, string extension = ".xml")
        {
            // A new GUID per call gives every written file its own name; the files are left in the
            // temp folder.
            string file = Path.Combine(Path.GetTempPath(), "fileset-" + Guid.NewGuid().ToString("N") + extension);
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void LoadsAValidManifestWithItsFilesAndInstallControls()
        {
            var fileset = new Fileset(Write(Manifest), Schema(), false);

            Assert.Equal(Fileset.ManifestStatus.LoadedOk, fileset.Status);
            Assert.Equal(12, fileset.FilesetId);
            Assert.Equal(new DateTime(2024, 3, 1), fileset.ReleaseDate);
            Assert.Equal(new[] { "Fees.dll", "Fees.xsd" }, fileset.FilesToInstall);
            Assert.Equal(new[] { "Old.dll" }, fileset.FilesToDelete);
            Assert.Equal(new[] { "10:False", "11:True" }, fileset.FilesetInstallControlList.Select(c => c.FilesetId + ":" + c.NextStepCanDbtoABatt));
            // ReturnNotesXML keeps the Returns element's outer XML as written, without the
            // surrounding whitespace.
            Assert.Equal("<Returns><Return>School census</Return></Returns>", fileset.ReturnNotesXML);
            Assert.StartsWith("<DeleteFiles>", fileset.DeleteFilesXML);
        }

        [Fact]
        public void AManifestThatFailsItsSchemaOrCannotBeReadIsNotLoaded()
        {
            // The only change is a non-numeric FilesetId, and the shipped schema rejects it.
            Assert.Equal(Fileset.ManifestStatus.FailedValidation,
                new Fileset(Write(Manifest.Replace("<FilesetId>12</FilesetId>", "<FilesetId>twelve</FilesetId>")), Schema(), false).Status);

            // A schema that takes any manifest lets one through that lacks what the fileset needs.
            string anything = Write(@"<xs:schema xmlns:xs=""http://www.w3.org/2001/XMLSchema""><xs:element name=""FileDeploymentManifest"">
  <xs:complexType><xs:sequence><xs:any processContents=""skip"" minOccurs=""0"" maxOccurs=""unbounded""/></xs:sequence></xs:complexType></xs:element></xs:schema>", ".xsd");
            // Renaming the install-control element keeps the manifest valid under the any-content
            // schema, yet the load fails, so Fileset needs that section.
            var fileset = new Fileset(Write(Manifest.Replace("<FilesetInstallControl>", "<Other>").Replace("</FilesetInstallControl>", "</Other>")), anything, false);
            Assert.Equal(Fileset.ManifestStatus.FailedLoading, fileset.Status);
        }

        [Fact]
        public void AFileWithoutItsDetachedSignatureFailsTheCheck()
        {
            // The payload is written alone, with no signature file beside it.
            Assert.False(SYMETROSignatureFile.CheckFileSignature(Write("payload", ".dll")));
        }
    }
}
