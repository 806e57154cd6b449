# Installs or upgrades the Eclipse Pro Agent alone with Chocolatey to the version given.
# Reports through the information stream; the Toolbox waits for the last line exactly as written.
param([string]$specificVersion, [string]$installSpecificBranch)

$extra = @()
if ($installSpecificBranch) {
    Write-Information "Installing from branch $installSpecificBranch"
    $extra += '--pre'
}

Write-Information "Installing draderex-eclipse-agent $specificVersion"
choco upgrade draderex-eclipse-agent --version $specificVersion -y @extra | ForEach-Object { Write-Information $_ }
if ($LASTEXITCODE -ne 0) {
    Write-Error "Chocolatey could not install draderex-eclipse-agent $specificVersion (exit code $LASTEXITCODE)."
    return
}

Write-Information 'Installation script complete.'
