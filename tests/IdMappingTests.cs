/*
 * Tests TPSIFSupport, which looks up external GUIDs and SIF ref ids for internal group and person
 * ids through TP_pix procedures on DatabaseServer. The answers are keyed with When(parameter,
 * value), so a call only gets rows when that parameter has the given value. Lookups that get no
 * rows give Guid.Empty or null, and a write that gets none gives −99.
 */
using System;
using System.Linq;
using SYMETRO.Processes;
using SYMETRO.StandIn;
using Xunit;

namespace SYMETRO.Tests
{
    public class IdMappingTests
    {
        /// <summary>
        /// Two fixed GUIDs whose identity is all that matters; tests compare them as Guids and as
        /// strings.
        /// </summary>
        static readonly Guid External = new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff");
        static readonly Guid SifRefId = new Guid("0a1b2c3d-4e5f-6071-8293-a4b5c6d7e8f9");

        [Fact]
        public void TranslatesInternalGroupAndPersonIdsToExternalOnes()
        {
            Server.SignIn();
            // Only @InternalID 5 gets a row, so the lookup for group 6 below gets nothing and
            // returns Guid.Empty.
            DatabaseServer.Answer("symetro.TP_pix_GetExternalGroupId").When("@InternalID", "5").Table("ExternalID", new object[] { External.ToString() });
            DatabaseServer.Answer("symetro.TP_pix_GetSIFREFIDfromInternalID").When("@InternalID", "70")
                .Table("ExternalID,SIFRefID", new object[] { External.ToString(), SifRefId.ToString() });
            var support = new TPSIFSupport();
            Guid external = Guid.Empty;

            Assert.Equal(External, support.GetGroupExternalId(5));
            // GetSIFRefId returns the ref id and fills the ref argument with the external id taken
            // from the same row.
            Assert.Equal(SifRefId, support.GetSIFRefId(70, ref external));
            Assert.Equal(External, external);
            Assert.Equal(Guid.Empty, support.GetGroupExternalId(6));
        }

        [Fact]
        public void RecordsARefIdAgainstAnExternalIdAndGivesMinus99WhenTheCallFails()
        {
            Server.SignIn();
            // Only a call whose @ExternalID is External gets the row count of 1.
            DatabaseServer.Answer("symetro.TP_pix_SetSIFREFID").When("@ExternalID", External.ToString()).Table("rows:Int32", new object[] { 1 });
            var support = new TPSIFSupport();

            Assert.Equal(1, support.SetSIFRefId(External, SifRefId));
            Assert.Equal(SifRefId.ToString(), DatabaseServer.CallsTo("symetro.TP_pix_SetSIFREFID").Single()["@SIFRefID"]);
            // With the arguments swapped, no answer matches, and SetSIFRefId returns −99.
            Assert.Equal(-99, support.SetSIFRefId(SifRefId, External));
        }

        [Fact]
        public void ExportsTheMappingsAsXmlLeavingOutEmptyValues()
        {
            Server.SignIn();
            DatabaseServer.Answer("symetro.TP_pix_GetSIFREFIDs").Table("ExternalID,SIFRefID,PersonID:Int32",
                new object[] { External.ToString(), SifRefId.ToString(), 70 }, new object[] { "X2", null, 71 });

            // Columns become child elements in order. The second person's null SIFRefID leaves its
            // element out instead of writing an empty one.
            Assert.Equal("<People><Person><ExternalID>" + External + "</ExternalID><SIFRefID>" + SifRefId + "</SIFRefID><PersonID>70</PersonID></Person>"
                + "<Person><ExternalID>X2</ExternalID><PersonID>71</PersonID></Person></People>",
                new TPSIFSupport().GetSifRefIdsAsXML().OuterXml);
            // No answer is primed for a single-id lookup, and GetSifRefIdAsXML returns null.
            Assert.Null(new TPSIFSupport().GetSifRefIdAsXML(External));
        }
    }
}
