# QC charts of a Proteome Discoverer result: PSMs per sample, their score distribution, a PCA and a
# correlation of the samples. Called as qcPlots(resultFile, pngBaseName, psmTableName, samples),
# where samples maps sample names to raw file names; writes pngBaseName with the suffixes _1, _2,
# _pca and _corr. psmTableName is the chosen PSM subset's table in the .pdResultView beside the
# result: it holds the PSMs' key columns, joined with the PSM table that the result's DataTypes
# name for the subset's data type.
qcPlots <- function(resultFile, pngBaseName, psmTableName, samples) {
  library(DBI)
  con <- dbConnect(RSQLite::SQLite(), paste0(tools::file_path_sans_ext(resultFile), ".pdResultView"), flags = RSQLite::SQLITE_RO)
  on.exit(dbDisconnect(con))
  dbExecute(con, "ATTACH DATABASE ? AS result", params = list(resultFile))
  entityTable <- dbGetQuery(con, paste(
    "SELECT t.TableName FROM DataTypeSubsetDetails d JOIN DataTypeSubsets s ON s.SubsetID = d.SubsetID",
    "JOIN result.DataTypes t ON t.DataTypeID = s.DataTypeID WHERE d.TableName = ?"), params = list(psmTableName))$TableName[1]
  psms <- dbGetQuery(con, paste0("SELECT * FROM result.", dbQuoteIdentifier(con, entityTable),
                                 " NATURAL JOIN ", dbQuoteIdentifier(con, psmTableName)))
  files <- sapply(samples, function(f) basename(f[1]))
  psms$Sample <- names(files)[match(psms$SpectrumFileName, files)]
  png_name <- function(suffix) sub("\\.png$", paste0(suffix, ".png"), pngBaseName)

  png(png_name("_1")); barplot(table(psms$Sample), main = "PSMs per sample"); dev.off()
  png(png_name("_2")); hist(nchar(psms$Sequence), main = "Peptide length", xlab = "residues"); dev.off()
  counts <- as.data.frame.matrix(table(psms$Sequence, psms$Sample))
  png(png_name("_pca"))
  if (ncol(counts) > 1) { pca <- prcomp(t(counts)); plot(pca$x[, 1:2], main = "PCA"); text(pca$x[, 1:2], rownames(pca$x), pos = 3) } else plot.new()
  dev.off()
  png(png_name("_corr")); image(cor(counts), main = "Sample correlation"); dev.off()
}
