<?xml version="1.0" encoding="utf-8"?>
<!-- The layout every dinner money report shares, imported by each report's own stylesheet: the
     report's settings as a list, then each section of its data as a table with one row per item
     and one column per value. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />

  <!-- The settings the report was run with. -->
  <xsl:template match="Configuration">
    <dl class="settings">
      <xsl:for-each select=".//*[not(self::BaseGroup)]/@*[name() != 'applicationVersion']">
        <dt><xsl:value-of select="name()" /></dt>
        <dd><xsl:value-of select="." /></dd>
      </xsl:for-each>
      <xsl:if test=".//BaseGroup">
        <dt>Groups</dt>
        <dd>
          <xsl:for-each select=".//BaseGroup">
            <xsl:if test="position() > 1">, </xsl:if>
            <xsl:value-of select="@description" />
          </xsl:for-each>
        </dd>
      </xsl:if>
    </dl>
  </xsl:template>

  <!-- A section of the data: its items as the rows of a table, with a column for each value
       (attribute or child element) of the first item. -->
  <xsl:template match="*">
    <xsl:variable name="items" select="*" />
    <h2><xsl:value-of select="local-name()" /></h2>
    <xsl:choose>
      <xsl:when test="$items">
        <table>
          <tr>
            <xsl:for-each select="$items[1]/@* | $items[1]/*">
              <th><xsl:value-of select="local-name()" /></th>
            </xsl:for-each>
          </tr>
          <xsl:for-each select="$items">
            <xsl:variable name="item" select="." />
            <tr>
              <xsl:for-each select="$items[1]/@*">
                <xsl:variable name="column" select="name()" />
                <td><xsl:value-of select="$item/@*[name() = $column]" /></td>
              </xsl:for-each>
              <xsl:for-each select="$items[1]/*">
                <xsl:variable name="column" select="local-name()" />
                <td><xsl:value-of select="$item/*[local-name() = $column]" /></td>
              </xsl:for-each>
            </tr>
          </xsl:for-each>
        </table>
      </xsl:when>
      <xsl:otherwise>
        <table>
          <tr>
            <xsl:for-each select="@*">
              <th><xsl:value-of select="name()" /></th>
            </xsl:for-each>
          </tr>
          <tr>
            <xsl:for-each select="@*">
              <td><xsl:value-of select="." /></td>
            </xsl:for-each>
          </tr>
        </table>
      </xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
