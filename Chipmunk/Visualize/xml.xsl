<?xml version="1.0" encoding="utf-8"?>
<!-- Visualize > Xml: shows a command tree item's XML (as ToXml writes it) as an indented HTML page. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="html" indent="yes" />
  <xsl:template match="/">
    <html>
      <head><title><xsl:value-of select="*/@Name" /></title></head>
      <body style="font-family: monospace">
        <xsl:apply-templates select="*" />
      </body>
    </html>
  </xsl:template>
  <xsl:template match="*">
    <div style="margin-left: 1.5em">
      <b><xsl:value-of select="local-name()" /></b>
      <xsl:for-each select="@*">
        <xsl:text> </xsl:text><xsl:value-of select="local-name()" />="<i><xsl:value-of select="." /></i>"
      </xsl:for-each>
      <xsl:if test="text()"><pre><xsl:value-of select="text()" /></pre></xsl:if>
      <xsl:apply-templates select="*" />
    </div>
  </xsl:template>
</xsl:stylesheet>
