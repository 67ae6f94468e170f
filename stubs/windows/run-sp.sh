#!/bin/sh
# Start for SplitTunnelFix (sp.exe) under Mono, on stand-ins for Windows. Lays out the app folder in a fresh
# temporary folder: blank driver placeholders, the nfregdrv.exe stand-in at sp/release and as the one file name
# 'sp\release\nfregdrv.exe' that Mono checks first, System32/drivers, and a Mono registry whose ProductName is
# the argument. Runs sp.exe there with the sc stand-in on the PATH, then prints the calls and the installed driver.
# Usage: stubs/windows/run-sp.sh "Windows 10 Pro"
set -e
here=$(cd "$(dirname "$0")" && pwd)
app=$(mktemp -d)
cd "$app"

# the drivers, each naming its own path
for os in windows7 windows8; do
    for arch in amd64 i386; do
        mkdir -p sp/driver/$os/$arch
        echo "sp/driver/$os/$arch/avpndriver.sys" > sp/driver/$os/$arch/avpndriver.sys
    done
done

# the tool, the Windows drivers folder and the registry
mkdir -p sp/release System32/drivers "registry/LocalMachine/software/microsoft/windows nt/currentversion"
cp "$here/nfregdrv.exe" sp/release/nfregdrv.exe
ln -s sp/release/nfregdrv.exe 'sp\release\nfregdrv.exe'
printf '<values><value name="ProductName" type="string">%s</value></values>\n' "$1" > "registry/LocalMachine/software/microsoft/windows nt/currentversion/values.xml"

PATH="$here:$PATH" MONO_REGISTRY_PATH="$app/registry" mono "$here/../../004_sp/src/sp/bin/Release/net48/sp.exe"
cat calls.log
echo "installed: $(cat System32/drivers/avpndriver.sys)"
