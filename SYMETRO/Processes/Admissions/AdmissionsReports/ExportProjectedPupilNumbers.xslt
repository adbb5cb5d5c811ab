<?xml version="1.0" encoding="UTF-8"?>
<!-- The projected pupil numbers report: a table for each list (by year group, promoted pupils, by status), one column per year group. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes"/>
  <xsl:template match="/report">
    <html>
      <head><title><xsl:value-of select="ProjectedStudentReport/@ReportHeader"/></title><link rel="stylesheet" type="text/css" href="AdmissionsStyleSheet.css"/></head>
      <body>
        <h1><xsl:value-of select="ProjectedStudentReport/@ReportHeader"/></h1>
        <p><xsl:value-of select="ProjectedStudentReport/@ReportFilters"/></p>
        <p><xsl:value-of select="ProjectedStudentReport/@Date"/></p>
        <xsl:for-each select="ProjectedStudentReport/*[@Title]">
          <h2><xsl:value-of select="@Title"/></h2>
          <table>
            <xsl:for-each select="*">
              <tr>
                <xsl:for-each select="*">
                  <xsl:choose>
                    <xsl:when test="@IsRowHeader = 'True' or local-name(..) = 'TableHeader'"><th><xsl:value-of select="."/></th></xsl:when>
                    <xsl:otherwise><td><xsl:value-of select="."/></td></xsl:otherwise>
                  </xsl:choose>
                </xsl:for-each>
              </tr>
            </xsl:for-each>
          </table>
        </xsl:for-each>
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
