<?xml version="1.0" encoding="UTF-8"?>
<!-- The prospective pupils report: the pupils of an enquiry, with whether each has withdrawn when that is recorded. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title>Prospective Pupils</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1>Prospective pupils of enquiry <xsl:value-of select="Enquiry/@reference"/></h1>
        <table>
          <tr><th>Forename</th><th>Surname</th><th>Date of birth</th><th>Year group</th><th>Year of entry</th><th>Withdrawn</th></tr>
          <xsl:for-each select="Enquiry/ProspectivePupil">
            <tr><td><xsl:value-of select="@Forename"/></td><td><xsl:value-of select="@Surname"/></td><td><xsl:value-of select="@DateOfBirth"/></td><td><xsl:value-of select="@YearGroup"/></td><td><xsl:value-of select="@AdmissionYear"/></td><td><xsl:value-of select="@Withdrawn"/></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
