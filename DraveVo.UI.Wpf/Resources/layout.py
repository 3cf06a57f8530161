# Shared by the layouts: the run's options and the helpers that columns call.
config = dataprovider.GetData("configuration")

def value_under(values, key):
    # The value a map holds under key, None when it holds none.
    return values[key] if values is not None and values.ContainsKey(key) else None

def value_of_defining_item(ctx):
    # A per-sample or per-group column shows the value stored under its sample's or group's key.
    ctx.Value = value_under(ctx.Value, ctx.ColumnDefiningItem.Key)

def per_item(ctx):
    ctx.BeforeRowValueChanged += value_of_defining_item

def per_ratio(ctx):
    # A ratio column shows the value of the box at its ratio's place: the fold-change accessor's
    # keys are the distribution's boxes, in the order of the result's ratios.
    index = list(dataprovider.GetData("QuanRatio")).index(ctx.ColumnDefiningItem)
    keys = ctx.Accessor.Keys
    key = keys[index] if index < len(keys) else None
    def ratio_value(c):
        c.Value = value_under(c.Value, key) if key is not None else None
    ctx.BeforeRowValueChanged += ratio_value

def count(ctx):
    # A column of linked items shows how many there are.
    def set_count(c):
        c.Value = c.Value.Count
    ctx.BeforeRowValueChanged += set_count

def color_scale(ctx):
    # Ratios are colored from MinColorValue over MidColorValue to MaxColorValue.
    from OfficeOpenXml.ConditionalFormatting import eExcelConditionalFormattingValueObjectType as kind
    rule = ctx.Worksheet.ConditionalFormatting.AddThreeColorScale(ctx.DataRange)
    rule.LowValue.Type = kind.Num
    rule.LowValue.Value = config.MinColorValue
    rule.MiddleValue.Type = kind.Num
    rule.MiddleValue.Value = config.MidColorValue
    rule.HighValue.Type = kind.Num
    rule.HighValue.Value = config.MaxColorValue

def hyperlinks(ctx):
    # With CreateHyperlinks, an accession links to the first source its FASTA header names.
    def link(c):
        links = c.RowItem.HyperLinkMap
        for source in links.Keys:
            if links[source]:
                from System import Uri
                c.ValueRange.Hyperlink = Uri(links[source])
                break
    if config.CreateHyperlinks:
        ctx.BeforeRowValueChanged += link
