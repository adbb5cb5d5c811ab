<?xml version="1.0" encoding="UTF-8"?>
<!-- The report of the contacts of an imported file matched with people already known. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title><xsl:value-of select="reportTitle"/></title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1><xsl:value-of select="pageTitle"/></h1>
        <p><xsl:value-of select="pageInfo"/></p>
        <table>
          <tr><th>Title</th><th>Name</th><th>Address</th><th>Match</th><th>Matched title</th><th>Matched name</th><th>Matched address</th><th>Role</th></tr>
          <xsl:for-each select="ContactMatches">
            <tr>
              <td><xsl:value-of select="@Title"/></td><td><xsl:value-of select="@Name"/></td><td><xsl:value-of select="@Address"/></td><td><xsl:value-of select="@Matches"/></td>
              <td><xsl:value-of select="@MatchingTitle"/></td><td><xsl:value-of select="@MatchingName"/></td><td><xsl:value-of select="@MatchingAddress"/></td><td><xsl:value-of select="@Role"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
