<?xml version="1.0" encoding="UTF-8"?>
<!-- The ASL data entry report: the members of one band of an intake with their priority group and rank. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title>ASL Data Entry</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1>ASL Data Entry</h1>
        <p>Intake group: <xsl:value-of select="IntakeGroup"/></p>
        <p>Band: <xsl:value-of select="Band"/></p>
        <table>
          <tr><xsl:for-each select="ColumnHeaders/ColumnHeader"><th><xsl:value-of select="."/></th></xsl:for-each></tr>
          <xsl:for-each select="Members/Member">
            <tr>
              <td><xsl:value-of select="Late"/></td>
              <td><xsl:value-of select="Surname"/></td>
              <td><xsl:value-of select="Forename"/></td>
              <td><xsl:value-of select="PriorityGroup"/></td>
              <td><xsl:value-of select="Rank"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
