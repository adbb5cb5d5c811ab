<?xml version="1.0" encoding="utf-8"?>
<!-- The default layout of the Cost and Income Summary report. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Report.xslt" />
  <xsl:template match="/">
    <html>
      <head>
        <title>Cost and Income Summary</title>
        <style type="text/css"></style>
      </head>
      <body>
        <h1>Cost and Income Summary</h1>
        <xsl:apply-templates select="*/*" />
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
