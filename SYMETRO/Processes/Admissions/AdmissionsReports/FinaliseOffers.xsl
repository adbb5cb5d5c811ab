<?xml version="1.0" encoding="UTF-8"?>
<!-- The finalise offers report: the ranked applicants of an intake, the status each is given, and the intake's totals. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title>Finalise Offers</title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1>Finalise Offers - <xsl:value-of select="Header/IntakeGroup"/></h1>
        <table>
          <tr>
            <th>Late</th>
            <xsl:if test="Header/ShowBand = 'true'"><th>Band</th></xsl:if>
            <xsl:if test="Header/ShowPriority = 'true'"><th>Priority</th></xsl:if>
            <th>Name</th><th>Gender</th><th>Date of birth</th><th>Status</th>
            <xsl:if test="Header/TotalScoreVisible = 'true'"><th>Total score</th></xsl:if>
            <xsl:if test="Header/TiebreakScoreVisible = 'true'"><th>Tie-break score</th></xsl:if>
            <xsl:if test="Header/RankVisible = 'true'"><th>Rank</th></xsl:if>
          </tr>
          <xsl:for-each select="Header/Applicants/Applicant">
            <tr>
              <td><xsl:value-of select="LateString"/></td>
              <xsl:if test="../../ShowBand = 'true'"><td><xsl:value-of select="Band"/></td></xsl:if>
              <xsl:if test="../../ShowPriority = 'true'"><td><xsl:value-of select="Priority"/></td></xsl:if>
              <td><xsl:value-of select="Name"/></td>
              <td><xsl:value-of select="Gender"/></td>
              <td><xsl:value-of select="DOB"/></td>
              <td><xsl:value-of select="ApplicationStatus"/></td>
              <xsl:if test="../../TotalScoreVisible = 'true'"><td><xsl:value-of select="TotalScore"/></td></xsl:if>
              <xsl:if test="../../TiebreakScoreVisible = 'true'"><td><xsl:value-of select="TieScore"/></td></xsl:if>
              <xsl:if test="../../RankVisible = 'true'"><td><xsl:value-of select="Rank"/></td></xsl:if>
            </tr>
          </xsl:for-each>
        </table>
        <h2>Summary</h2>
        <table>
          <xsl:for-each select="Header/FinalOfferSummary/*">
            <tr><th><xsl:value-of select="local-name()"/></th><td><xsl:value-of select="."/></td></tr>
          </xsl:for-each>
        </table>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
