<?xml version="1.0" encoding="utf-8"?>
<!-- The default layout of the Manual Entry Register report. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="Report.xslt" />
  <xsl:template match="/">
    <html>
      <head>
        <title>Manual Entry Register</title>
        <style type="text/css"></style>
      </head>
      <body>
        <h1>Manual Entry Register</h1>
        <xsl:apply-templates select="*/*" />
      </body>
    </html>
  </xsl:template>
</xsl:stylesheet>
