<?xml version="1.0" encoding="utf-8"?>
<!--
  ExportSPLineManagement: the staff performance report (or form) as plain HTML. The header attributes of the
  report element (ReportHeader, SchoolDetails, FormName, Date) become headings; an element whose
  children hold only text becomes a table row (children of one name) or a list of labelled values;
  any other element becomes a section with its name as heading. The Parameter element repeats the
  header and is skipped. The report code writes "&#160;" for an empty cell and "&#10003;" for a
  tick as text; they are shown as a blank and a tick.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" encoding="utf-8"/>

  <xsl:template match="/">
    <html>
      <head>
        <title><xsl:value-of select="(//@ReportHeader)[1]"/></title>
      </head>
      <body>
        <xsl:apply-templates select="*"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="Parameter"/>

  <xsl:template match="*">
    <xsl:if test="@ReportHeader"><h1><xsl:value-of select="@ReportHeader"/></h1></xsl:if>
    <xsl:if test="@SchoolDetails"><h2><xsl:value-of select="@SchoolDetails"/></h2></xsl:if>
    <xsl:if test="@FormName"><h3><xsl:value-of select="@FormName"/></h3></xsl:if>
    <xsl:if test="@Date"><p><xsl:value-of select="@Date"/></p></xsl:if>
    <xsl:for-each select="@*[not(name()='ReportHeader' or name()='SchoolDetails' or name()='FormName' or name()='Date' or name()='source' or starts-with(name(), 'Hide') or starts-with(name(), 'Show'))]">
      <p><xsl:value-of select="."/></p>
    </xsl:for-each>
    <xsl:choose>
      <xsl:when test="not(*)">
        <p><b><xsl:value-of select="name()"/></b>: <xsl:call-template name="value"/></p>
      </xsl:when>
      <xsl:when test="not(*/*) and count(*) = count(*[name() = name(current()/*[1])])">
        <table border="1" cellspacing="0" cellpadding="2">
          <tr>
            <xsl:for-each select="*">
              <td><xsl:call-template name="value"/></td>
            </xsl:for-each>
          </tr>
        </table>
      </xsl:when>
      <xsl:when test="not(*/*)">
        <table border="0" cellspacing="0" cellpadding="2">
          <xsl:for-each select="*">
            <tr>
              <th align="left"><xsl:value-of select="name()"/></th>
              <td><xsl:call-template name="value"/></td>
            </tr>
          </xsl:for-each>
        </table>
      </xsl:when>
      <xsl:otherwise>
        <div>
          <h4><xsl:value-of select="name()"/></h4>
          <xsl:apply-templates select="*"/>
        </div>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>

  <xsl:template name="value">
    <xsl:choose>
      <xsl:when test=". = '&amp;#160;'">&#160;</xsl:when>
      <xsl:when test=". = '&amp;#10003;'">&#10003;</xsl:when>
      <xsl:otherwise><xsl:value-of select="."/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
