<?xml version="1.0" encoding="UTF-8"?>
<!-- The report of the applicants of an imported file matched with people already known. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title><xsl:value-of select="reportTitle"/></title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1><xsl:value-of select="pageTitle"/></h1>
        <p><xsl:value-of select="pageInfo"/></p>
        <table>
          <tr><th>Name</th><th>Reference</th><th>Date of birth</th><th>Gender</th><th>Match</th><th>Action</th><th>Matched name</th><th>Matched date of birth</th><th>Matched gender</th><th>Role</th></tr>
          <xsl:for-each select="ApplicantMatches">
            <tr>
              <td><xsl:value-of select="@Name"/></td><td><xsl:value-of select="@Reference"/></td><td><xsl:value-of select="@DOB"/></td><td><xsl:value-of select="@Gender"/></td>
              <td><xsl:value-of select="@Match"/></td><td><xsl:value-of select="@Action"/></td><td><xsl:value-of select="@Match_Name"/></td><td><xsl:value-of select="@Match_DOB"/></td>
              <td><xsl:value-of select="@Match_Gender"/></td><td><xsl:value-of select="@Role"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
